/*
 * Prints an end-of-day summary from an EOD object as one page: the date range, the total with its
 * cash and card parts, order counts by type, and a per-item breakdown. The constructor attaches
 * the page handler to a PrintDocument, Print sends the document, and the handler draws everything
 * in one pass. Every drawing helper reads the shared xPos and yPos fields. Some helpers advance
 * yPos themselves and others draw at a point without moving it, so the caller adds its own gaps
 * between rows. Print detaches the handler afterwards, so a second Print on the same instance
 * draws nothing from this class.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace BelriZo.Printers
{
    /// <summary>
    /// Lays out the end-of-day summary on a single page. All drawing goes through the shared
    /// xPos/yPos cursor, in the printer's default unit of hundredths of an inch. Text boxes are drawn
    /// with NoClip: Mono's printing clips a layout rectangle at another scale than it draws.
    /// </summary>
    public class PrintEOD
    {
        private PrintDocument _printDoc;

        /// <summary>
        /// Summary read by the page handler; only the EOD constructor sets it.
        /// </summary>
        private EOD _eod;

        // Brush
        SolidBrush _sb = new SolidBrush(Color.Black);

        // Font
        private Font _boldFont = new Font("Arial", 12, FontStyle.Bold);
        private Font _bigFont = new Font("Arial", 12, FontStyle.Regular);
        private Font _font = new Font("Arial", 9, FontStyle.Bold);
        private Font _totalFont = new Font("Arial", 16, FontStyle.Bold);
        private Font _receiptNumberFont = new Font("Arial", 40, FontStyle.Bold);
        private Font _titleFont = new Font("Arial", 25, FontStyle.Bold);

        /// <summary>
        /// xPos is the left margin and yPos the running vertical cursor. yPos starts at 0 and is
        /// never reset, so it carries over into any later PrintPage call on the same instance.
        /// </summary>
        int xPos = 0;
        int yPos = 0;

        /// <summary>
        /// Leaves _eod unset, and PrintReceipt dereferences _eod, so a page can only be drawn by an
        /// instance built with the EOD constructor.
        /// </summary>
        public PrintEOD()
        {
            _printDoc = new PrintDocument();
            _printDoc.PrintPage += PrintDoc_PrintReceipt;
        }

        public PrintEOD(EOD eod)
        {
            _printDoc = new PrintDocument();
            _printDoc.PrintPage += PrintDoc_PrintReceipt;
            _eod = eod;
        }

        /// <summary>
        /// The handler is detached only after Print returns, so it runs for this one print job.
        /// </summary>
        public void Print()
        {
            _printDoc.Print();
            _printDoc.PrintPage -= PrintDoc_PrintReceipt;
        }

        private void PrintDoc_PrintReceipt(object sender, PrintPageEventArgs e) => PrintReceipt(sender, e);

        /// <summary>
        /// A label drawn with PrintLine(x, y), which leaves yPos alone, is paired with a
        /// right-aligned value from PrintRightText at the same y, and then the cursor moves down
        /// 20. Headings use the by-value PrintCenterText, which draws 16pt text and itself moves
        /// down 40. The ref overload draws 9pt text and does not move, which is why each dashed
        /// rule is followed by an explicit += 20. Example: Date Range at y 10 moves the cursor to
        /// 50, the range text sits at 60, the rule at 80 and the Total heading at 100.
        /// </summary>
        private void PrintReceipt(object sender, PrintPageEventArgs e)
        {
            yPos += 10;
            PrintCenterText(e, "Date Range");

            yPos += 10;
            PrintCenterText(ref e, _eod.Start + " to " + _eod.End);

            yPos += 20;
            PrintCenterText(ref e, "----------------------------------------------------------------------");

            yPos += 20;
            PrintCenterText(e, "Total");

            yPos += 10;
            // The total goes through the 16pt by-value overload, so it is drawn in heading style
            // and advances 40. In the trace above it moves the cursor from 150 to 190, which puts
            // Cash at 200.
            PrintCenterText(e, _eod.Total);

            yPos += 10;
            PrintLine(ref e, "  Cash", xPos, yPos);
            PrintRightText(ref e, _eod.Cash);

            yPos += 20;
            PrintLine(ref e, "  Card", xPos, yPos);

            PrintRightText(ref e, _eod.Card);

            yPos += 20;
            PrintCenterText(ref e, "----------------------------------------------------------------------");


            yPos += 20;
            PrintCenterText(e, "Orders");

            yPos += 10;
            PrintLine(ref e, "  Eat in", xPos, yPos);
            PrintRightText(ref e, _eod.EatIn);

            yPos += 20;
            PrintLine(ref e, "  Takeout", xPos, yPos);
            PrintRightText(ref e, _eod.TakeOut);

            yPos += 20;
            PrintLine(ref e, "  Collection", xPos, yPos);
            PrintRightText(ref e, _eod.Collection);

            yPos += 20;
            PrintLine(ref e, "  Delivery", xPos, yPos);
            PrintRightText(ref e, _eod.Delivery);

            yPos += 20;
            PrintCenterText(ref e, "----------------------------------------------------------------------");
            yPos += 20;
            PrintCenterText(e, "Breakdown");

            yPos += 10;


            // Each breakdown entry takes one 20-unit row: its name on the left in 12pt bold and
            // its count right-aligned to end at x 280. An empty list prints only the heading.
            foreach (Breakdown item in _eod.breakdown)
            {
                PrintLine(ref e, "  " + item.name, xPos, yPos);
                PrintRightText(ref e, item.count.ToString());
                yPos += 20;
            }

            yPos += 20;
        }


        /// <summary>
        /// Draws a dashed rule at the cursor in 9pt and advances 20.
        /// </summary>
        private void PrintDots(PrintPageEventArgs e)
        {
            e.Graphics.DrawString("----------------------------------------------------------------------", _font, _sb, xPos, yPos);

            yPos += 20;
        }

        /// <summary>
        /// Draws 9pt text at the cursor and advances 20. With an empty string it acts as a blank
        /// line feed.
        /// </summary>
        private void PrintLine(ref PrintPageEventArgs e, string data)
        {
            e.Graphics.DrawString(data, _font, _sb, xPos, yPos);

            yPos += 20;
        }

        /// <summary>
        /// Draws 12pt regular text at the given point and does not move the cursor.
        /// </summary>
        private void PrintPlainLine(ref PrintPageEventArgs e, string data, int x, int y)
        {
            e.Graphics.DrawString(data, _bigFont, _sb, x, y);
        }

        /// <summary>
        /// Point overload: 12pt bold, cursor unchanged, so the caller can pair it with
        /// PrintRightText on the same row.
        /// </summary>
        private void PrintLine(ref PrintPageEventArgs e, string data, int x, int y)
        {
            e.Graphics.DrawString(data, _boldFont, _sb, x, y);
        }

        private void PrintLineDefaultFont(ref PrintPageEventArgs e, string data, int x, int y)
        {
            e.Graphics.DrawString(data, _bigFont, _sb, x, y);
        }

        private void PrintLineSmallFont(ref PrintPageEventArgs e, string data, int x, int y)
        {
            e.Graphics.DrawString(data, _font, _sb, x, y);
        }

        /// <summary>
        /// Centres 9pt text both ways in a 300 by 20 box at the cursor and does not move the
        /// cursor. Text wider than 300 runs past the box edges rather than being cut.
        /// </summary>
        private void PrintCenterText(ref PrintPageEventArgs e, string data)
        {
            Rectangle textRect = new Rectangle(xPos, yPos, 300, 20);
            StringFormat format = new StringFormat(StringFormatFlags.NoClip);
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            e.Graphics.DrawString(data, _font, Brushes.Black, textRect, format);
            e.Graphics.DrawRectangle(Pens.White, textRect);
        }

        /// <summary>
        /// Centres 25pt text in a 300 by 40 box and then advances 50.
        /// </summary>
        private void PrintCustomerText(ref PrintPageEventArgs e, string data)
        {
            Rectangle textRect = new Rectangle(xPos, yPos, 300, 40);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            e.Graphics.DrawString(data, _titleFont, Brushes.Black, textRect, format);
            e.Graphics.DrawRectangle(Pens.White, textRect);

            yPos += 50;
        }

        /// <summary>
        /// Right-aligns 12pt bold text so it ends at x 280 and sits on the bottom of a 20-high box
        /// at the cursor. The cursor is not moved, so a label drawn at the same yPos shares the
        /// row.
        /// </summary>
        private void PrintRightText(ref PrintPageEventArgs e, string data)
        {
            Rectangle textRect = new Rectangle(xPos, yPos, 280, 20);
            StringFormat format = new StringFormat(StringFormatFlags.NoClip);
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Far;

            e.Graphics.DrawString(data, _boldFont, Brushes.Black, textRect, format);
            e.Graphics.DrawRectangle(Pens.White, textRect);
        }

        /// <summary>
        /// Right- and bottom-aligns 16pt text in a 280 by 40 box; the cursor is not moved.
        /// </summary>
        private void PrintTotalText(ref PrintPageEventArgs e, string data)
        {
            Rectangle textRect = new Rectangle(xPos, yPos, 280, 40);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Far;

            e.Graphics.DrawString(data, _totalFont, Brushes.Black, textRect, format);
            e.Graphics.DrawRectangle(Pens.White, textRect);
        }

        /// <summary>
        /// Calls select this overload over the ref one by passing e by value. It centres 16pt bold
        /// text in a 280 by 40 box and then moves yPos down 40.
        /// </summary>
        private void PrintCenterText(PrintPageEventArgs e, string data)
        {
            Rectangle textRect = new Rectangle(xPos, yPos, 280, 40);
            StringFormat format = new StringFormat(StringFormatFlags.NoClip);
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            e.Graphics.DrawString(data, _totalFont, Brushes.Black, textRect, format);
            e.Graphics.DrawRectangle(Pens.White, textRect);

            yPos += 40;
        }

        private void PrintOrganisationName(ref PrintPageEventArgs e)
        {
            Rectangle textRect = new Rectangle(xPos, yPos, 300, 80);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            e.Graphics.DrawRectangle(Pens.White, textRect);

            yPos += 50;
        }

        /// <summary>
        /// Centres 25pt text in a 300 by 40 box and advances 40.
        /// </summary>
        private void PrintDelivery(ref PrintPageEventArgs e, string data)
        {
            Rectangle textRect = new Rectangle(xPos, yPos, 300, 40);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            e.Graphics.DrawString(data, _titleFont, Brushes.Black, textRect, format);
            e.Graphics.DrawRectangle(Pens.White, textRect);

            yPos += 40;
        }

        /// <summary>
        /// Centres 40pt bold text in a 300 by 80 box, but the cursor advances only 50.
        /// </summary>
        private void PrintReceiptId(ref PrintPageEventArgs e, string text)
        {
            Rectangle textRect = new Rectangle(xPos, yPos, 300, 80);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            e.Graphics.DrawString(text, _receiptNumberFont, Brushes.Black, textRect, format);
            e.Graphics.DrawRectangle(Pens.White, textRect);

            yPos += 50;
        }

    }
}
