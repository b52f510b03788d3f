/*
 * Opens the named printer through the Windows spooler, starts one RAW document with one page,
 * writes the bytes, then ends the page and the document and closes the printer. Whichever step
 * fails, the printer handle is still closed once it was opened. The result is true only when the
 * count written equals the array length, so an empty array gives true even if the document never
 * started.
 */
using System;
using System.Runtime.InteropServices;

namespace BelriZo
{
    /// <summary>
    /// Sends bytes unchanged (printer commands such as the drawer pulse) to a printer through the
    /// Windows spooler.
    /// </summary>
    internal static class RawPrinterHelper
    {
        /// <summary>
        /// Marshalled sequentially as the spooler's DOC_INFO_1 for level 1, so the field order must
        /// stay as is; a null output file sends the job to the printer, and the RAW data type makes
        /// the spooler pass the bytes on without rendering them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class DocInfo
        {
            public string docName = "BelriZo";
            public string? outputFile = null;
            public string dataType = "RAW";
        }

        /// <summary>
        /// The ANSI entry points match the ANSI CharSet on DocInfo, so both strings are marshalled
        /// the same way.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", CharSet = CharSet.Ansi)]
        private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterA", CharSet = CharSet.Ansi)]
        private static extern int StartDocPrinter(IntPtr printer, int level, [In] DocInfo docInfo);

        [DllImport("winspool.drv")]
        private static extern bool StartPagePrinter(IntPtr printer);

        [DllImport("winspool.drv")]
        private static extern bool WritePrinter(IntPtr printer, byte[] bytes, int count, out int written);

        [DllImport("winspool.drv")]
        private static extern bool EndPagePrinter(IntPtr printer);

        [DllImport("winspool.drv")]
        private static extern bool EndDocPrinter(IntPtr printer);

        [DllImport("winspool.drv")]
        private static extern bool ClosePrinter(IntPtr printer);

        /// <summary>
        /// Writes the bytes to the printer as one RAW document; returns whether all were written.
        /// </summary>
        public static bool SendBytesToPrinter(string printerName, byte[] bytes)
        {
            if (!OpenPrinter(printerName, out IntPtr printer, IntPtr.Zero))
                return false;

            int written = 0;
            // StartDocPrinter returns a job id, zero when it fails; only a started document gets a
            // page and a write.
            if (StartDocPrinter(printer, 1, new DocInfo()) != 0)
            {
                if (StartPagePrinter(printer))
                {
                    // If the page never starts, written stays 0, so the check below fails for any
                    // non-empty array.
                    WritePrinter(printer, bytes, bytes.Length, out written);
                    EndPagePrinter(printer);
                }
                EndDocPrinter(printer);
            }
            ClosePrinter(printer);
            return written == bytes.Length;
        }
    }
}
