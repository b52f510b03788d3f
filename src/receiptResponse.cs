/*
 * Holds a receipt reply; System.Text.Json reads rawContent from the rawReceipt property and the
 * other properties by name.
 */
using System.Text.Json.Serialization;

namespace BelriZo
{
    public class receiptResponse
    {
        [JsonPropertyName("rawReceipt")]
        public string? rawContent { get; set; } = null;
        public string? receiptNumber { get; set; } = null;
        public string? error { get; set; } = null;
    }

}
