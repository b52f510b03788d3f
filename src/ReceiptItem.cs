/*
 * Carries one receipt line as settable properties that start at zero or an empty string.
 */
namespace BelriZo
{
    public class ReceiptItem
    {
        public int qty { get; set; } = 0;
        public string description { get; set; } = "";
        public decimal total { get; set; } = 0;
        decimal lineTotal { get; set; } = 0;
        public string tag { get; set; } = "";
    }
}
