using System;
using static BelriZo.AppInit;

namespace BelriZo
{
    internal class ReceiptManager
    {
        private static readonly bool PrintingEnabled = false;


        public static void checkDrawer()
        {
            // PrintingEnabled is always false, so this guard never returns and the method does
            // nothing either way.
            if (PrintingEnabled) return;
        }

        public static void print(string receiptNumber, string rawContent)
        {
            if (PrintingEnabled) return;
        }

        public static void log(receiptResponse response)
        {
            // Finished sales are only logged here; either field may be null when the response
            // omits it.
            AppContext.Log("V2/onSaleComplete", response.receiptNumber, response.rawContent);
        }
    }
}
