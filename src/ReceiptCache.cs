using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace BelriZo
{
    /// <summary>
    /// The page's receipt item list, kept in receiptCache.json in the data folder.
    /// </summary>
    internal static class ReceiptCache
    {
        public static void ReplaceAll(List<ReceiptItem> items)
        {
            File.WriteAllText(Path.Combine(AppContext.DataFolder, "receiptCache.json"), JsonSerializer.Serialize(items));
        }
    }
}
