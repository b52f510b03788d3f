/*
 * One line of a receipt: quantity, product and unit price, with the options, variations, extras,
 * instructions, common options and notes chosen on it.
 */
using System.Collections.Generic;

namespace BelriZo
{
    public class Row
    {
        public int qty { get; set; } = 0;
        public Product product { get; set; } = new Product();
        /// <summary>
        /// A unit price: the tests expect qty 2 at 7.25 to print as 14.50.
        /// </summary>
        public decimal price { get; set; } = 0;
        public List<Option> options { get; set; } = new List<Option>();
        public List<Variation> variations { get; set; } = new List<Variation>();
        public List<Extra> extras { get; set; } = new List<Extra>();
        public List<Instruction> instructions { get; set; } = new List<Instruction>();
        public List<string> commonOptions { get; set; } = new List<string>();
        public string notes { get; set; } = "";
        public bool isDiscount { get; set; } = false;
        public List<string> description { get; set; } = new List<string>();
    }
}
