/*
 * Wraps a receipt under the key "receipt", as the page posts it.
 */
namespace BelriZo
{
    public class ReceiptData
    {
        public Receipt receipt { get; set; } = new Receipt();
    }
}
