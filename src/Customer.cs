/*
 * The customer's name, address lines, postcode and telephone, which a delivery receipt prints.
 */
using System.Collections.Generic;

namespace BelriZo
{
    public class Customer
    {
        public string name { get; set; } = "";
        public List<string> addressLines { get; set; } = new List<string>();
        public string postcode { get; set; } = "";
        public string telephone { get; set; } = "";
    }
}
