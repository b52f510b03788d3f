/*
 * A printer queue name and how many copies to print there.
 */
namespace BelriZo
{
    public class PrinterSettings
    {
        public string name { get; set; } = "";
        public int noOfPrints { get; set; } = 0;
    }
}
