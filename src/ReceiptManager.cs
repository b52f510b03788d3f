/*
 * Saves each receipt's payload as a JSON file under the application's data folder and writes
 * completed-sale responses to the log.
 */
using System;
using System.IO;

namespace BelriZo
{
    internal class ReceiptManager
    {
        private static readonly bool PrintingEnabled = false;

        /// <summary>
        /// Stores the receipt as the page sent it, in receipts/&lt;customerReceiptNumber&gt;.json.
        /// </summary>
        public void Add(string payload, ReceiptData receiptData)
        {
            string folder = Path.Combine(AppContext.DataFolder, "receipts");
            // CreateDirectory does nothing when the folder already exists, so this is fine on
            // every save.
            Directory.CreateDirectory(folder);
            // The payload is written as given; a later receipt with the same customerReceiptNumber
            // overwrites the earlier file.
            File.WriteAllText(Path.Combine(folder, receiptData.receipt.customerReceiptNumber + ".json"), payload);
        }


        public static void checkDrawer()
        {
            if (PrintingEnabled) return;
        }

        public static void print(string receiptNumber, string rawContent)
        {
            if (PrintingEnabled) return;
        }

        public static void log(receiptResponse response)
        {
            // Writes an entry labelled V2/onSaleComplete holding the response's receipt number and
            // raw receipt text.
            AppContext.Log("V2/onSaleComplete", response.receiptNumber, response.rawContent);
        }
    }
}
