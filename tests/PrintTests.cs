using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static BelriZo.Tests.RunningProgram;

namespace BelriZo.Tests
{
    /// <summary>
    /// Receipts, the end-of-day summary and the cash drawer, on the CUPS "PDF" queue (each job lands
    /// in ~/PDF) and the spooler stand-in.
    /// </summary>
    [Collection("Program")]
    public class PrintTests
    {
        /// <summary>
        /// CUPS-PDF writes each job into this folder, so new files here are the test's prints.
        /// </summary>
        private static readonly string PdfFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
        private readonly RunningProgram _program;

        public PrintTests(RunningProgram program) => _program = program;

        /// <summary>
        /// A shared receipt: 2 × 7.25 with a 0.50 option, plus 1 × 2.50, giving 14.50 + 1.00 + 2.50
        /// = 18.00. Each test changes only the printer settings, transaction type and logo URL.
        /// </summary>
        private static object Receipt(object printerSettings, string transactionType = "Eat in", string logo = "") => new
        {
            receipt = new
            {
                printerSettings,
                organisation = new { name = "Belri Cafe", logo, address = "1 High Street", telephone = "0123 456", website = "belri.example" },
                customerReceiptNumber = 42,
                transactionType,
                rows = new object[]
                {
                    new { qty = 2, product = new { description = "Chicken tikka masala with pilau rice" }, price = 7.25m, options = new[] { new { id = 1, description = "Extra hot", price = 0.5m } } },
                    new { qty = 1, product = new { description = "Naan" }, price = 2.5m },
                },
                total = 18m,
                customer = new { name = "Ann Lee", addressLines = new[] { "12 Mill Lane", "Flat 3" }, postcode = "AB1 2CD", telephone = "07700900123" },
            }
        };

        [Fact]
        public void PrintGivesNoOfPrintsCopiesForEachPrinterButIgnore()
        {
            // The "ignore" printer must produce nothing, so two copies on PDF and none there give
            // exactly two files.
            string[] printed = Printed(Message("print", Receipt(new[] { new { name = "PDF", noOfPrints = 2 }, new { name = "ignore", noOfPrints = 1 } })), 2);

            Assert.Equal(2, printed.Length);
            foreach (string receipt in printed)
            {
                // Line total is qty × price, 2 × 7.25 = 14.50, and the long description wraps, so
                // only its start shares the line with the amount.
                Assert.Matches(@"2\s+Chicken tikka masala with\s+14\.50", receipt);
                // The option is also multiplied by the row quantity: 2 × 0.50 = 1.00.
                Assert.Matches(@"Extra hot\s+1\.00", receipt);
                Assert.Matches(@"1\s+Naan\s+2\.50", receipt);
                Assert.Contains("Total: 18.00", receipt);
            }
        }

        [Fact]
        public void ADeliveryReceiptHoldsTheLogoAndTheCustomersAddress()
        {
            using (var logo = new Bitmap(60, 20))
                logo.Save(Path.Combine(StandInFolder, "test-logo.png"));

            string[] printed = Printed(Message("print", Receipt(new[] { new { name = "PDF", noOfPrints = 1 } }, "Delivery", "http://posapi.localhost:8080/test-logo.png")), 1);

            string receipt = Assert.Single(printed);
            foreach (string line in new[] { "Ann Lee", "12 Mill Lane", "Flat 3", "AB1 2CD" })
                Assert.Contains(line, receipt);
            // Once a logo is shown, the shop name is expected not to appear as text.
            Assert.DoesNotContain("Belri Cafe", receipt);
        }

        [Fact]
        public void EndOfDayPrintsItsFiguresAndBreakdown()
        {
            var eod = new
            {
                start = "12/12/2026 09:00", end = "12/12/2026 23:00", total = "1234.50", cash = "234.50", card = "1000.00",
                eatIn = "12", takeOut = "7", collection = "5", delivery = "3",
                breakdown = new[] { new { name = "Naan", count = 14 }, new { name = "Korma", count = 9 } },
            };

            string summary = Assert.Single(Printed(Message("EOD", eod), 1));

            // The start and end strings are expected as given, joined by "to".
            Assert.Contains("12/12/2026 09:00 to 12/12/2026 23:00", summary);
            foreach (string row in new[] { @"Cash\s+234\.50", @"Card\s+1000\.00", @"Eat in\s+12", @"Delivery\s+3", @"Naan\s+14", @"Korma\s+9" })
                Assert.Matches(row, summary);
        }

        [Fact]
        public void EjectCashDrawerStoresTheReceiptAndOnlyPulsesTheDrawer()
        {
            string raw = Path.Combine(StandInFolder, "PDF.raw");
            File.Delete(raw);
            string[] before = Pdfs();

            _program.Send(Message("saveAndPrint", new { receipt = new { tag = "ejectCashDrawer", customerReceiptNumber = 9002, printerSettings = new[] { new { name = "PDF", noOfPrints = 1 } } } }));
            Assert.True(_program.Idle());

            // Exactly these bytes must reach the queue, with nothing else around them.
            Assert.Equal(new byte[] { 27, 112, 0, 25, 250, 27, 112, 1, 25, 250 }, File.ReadAllBytes(raw));
            Assert.True(File.Exists(Path.Combine(AppContext.DataFolder, "receipts", "9002.json")));
            // An empty lpstat -o means no CUPS job was queued, and an unchanged PDF list means no
            // receipt was printed.
            Assert.Equal("", Run("lpstat", "-o"));
            Assert.Equal(before, Pdfs());
        }

        private static string[] Pdfs() => Directory.Exists(PdfFolder) ? Directory.GetFiles(PdfFolder, "*.pdf").OrderBy(f => f).ToArray() : new string[0];

        /// <summary>
        /// Sends the message, waits for its print jobs to be done, sure that no error was shown, and
        /// returns the text of each new PDF.
        /// </summary>
        private string[] Printed(string message, int expected)
        {
            string[] before = Pdfs();
            _program.Send(message);
            // At least the expected number of new PDFs must appear; callers check the exact count
            // themselves.
            Assert.True(WaitFor(() => Pdfs().Length - before.Length >= expected, 60));
            Assert.True(_program.Idle());
            // The queue must also drain, so that no job is left over to add a file during the next
            // test.
            Assert.True(WaitFor(() => Run("lpstat", "-o") == "", 60));
            // A brief check for a message box: any error shown while printing fails the test.
            Assert.Null(_program.CloseMessageBox(0.1));
            // -layout keeps the columns, so the regexes can match a description and its amount on
            // one line; the final "-" sends the text to standard output.
            return Pdfs().Except(before).Select(pdf => Run("pdftotext", "-layout \"" + pdf + "\" -")).ToArray();
        }
    }
}
