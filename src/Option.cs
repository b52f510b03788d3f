/*
 * A priced option chosen on a receipt row, e.g. "Extra hot" 0.50.
 */
namespace BelriZo
{
    public class Option
    {
        public int id { get; set; } = 0;
        public string description { get; set; } = "";
        public decimal price { get; set; } = 0;
    }
}
