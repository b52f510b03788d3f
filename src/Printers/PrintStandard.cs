/*
 * Prints one customer receipt: a logo or the organisation name, contact details, the receipt
 * number and order type, line items with their options and notes, discounts, the total, and
 * customer details for deliveries, collections and table orders. CreateAsync builds an instance
 * and awaits the logo fetch before returning it, because the PrintPage handler is synchronous and
 * only reads the cached image. Print sends the document to the named printer and then detaches the
 * handler. All drawing shares the xPos/yPos cursor, and GetChunks wraps long text. Each helper
 * either advances yPos or draws at a fixed point, so the caller can place several pieces on one
 * row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;

namespace BelriZo.Printers
{
    /// <summary>
    /// Builds and prints one customer receipt. Create it through CreateAsync so the logo is fetched
    /// before the synchronous PrintPage handler reads it. Text boxes are drawn with NoClip: Mono's
    /// printing clips a layout rectangle at another scale than it draws, which drops their text.
    /// </summary>
    public class PrintStandard
    {
        private PrintDocument _printDoc;

        /// <summary>
        /// Receipt read by the page handler; set once in the constructor.
        /// </summary>
        private Receipt _receipt;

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
        /// xPos is the left margin and yPos the vertical cursor. yPos is never reset, so each
        /// drawing call depends on every call made before it.
        /// </summary>
        int xPos = 0;
        int yPos = 0;

        /// <summary>
        /// Private so that instances come from CreateAsync. The document keeps its default printer
        /// settings except the printer name, which is copied from the argument's name.
        /// </summary>
        private PrintStandard(Receipt receipt, PrinterSettings printerSettings)
        {
            _printDoc = new PrintDocument();
            _printDoc.PrintPage += PrintDoc_PrintReceipt;
            _printDoc.PrinterSettings.PrinterName = printerSettings.name;
            _receipt = receipt;
        }

        /// <summary>
        /// Awaits PrepareReceiptAsync before handing the instance out, so the logo fetch has
        /// completed by the time Print triggers the synchronous page handler.
        /// </summary>
        public static async Task<PrintStandard> CreateAsync(Receipt receipt, PrinterSettings printerSettings)
        {
            PrintStandard instance = new PrintStandard(receipt, printerSettings);
            await instance.PrepareReceiptAsync(); // Async operation

            return instance;
        }


        /// <summary>
        /// Fetches the organisation logo into Cache only when a logo value is present. Blank or
        /// whitespace values skip the fetch, and PrintLogo then uses whatever Cache.LogoCached
        /// returns.
        /// </summary>
        private async Task PrepareReceiptAsync()
        {
            if (!String.IsNullOrWhiteSpace(_receipt.organisation.logo))
            {
                await Cache.LogoAsync(_receipt.organisation.logo);
            }
        }

        public void Print()
        {
            _printDoc.Print();
            _printDoc.PrintPage -= PrintDoc_PrintReceipt;
        }

        private void PrintDoc_PrintReceipt(object sender, PrintPageEventArgs e) => PrintReceipt(sender, e);

        /// <summary>
        /// Scales the cached logo to 75% of the page width, keeping its aspect ratio, and centres
        /// it. Example: a page width of 300 and a 600 by 200 image give a scale of 0.375, a 225 by
        /// 75 box and x = 37. The cursor then moves a fixed 70 whatever height was drawn. With no
        /// cached image nothing is drawn and yPos is unchanged.
        /// </summary>
        private void PrintLogo(PrintPageEventArgs e)
        {
            Image image = Cache.LogoCached;
            if (image == null) return;
            int width = e.PageBounds.Width;
            float scaleX = ((float)width / image.Width) * 0.75f;

            int newWidth = (int)(image.Width * scaleX);
            int newHeight = (int)(image.Height * scaleX);

            int x = (width - newWidth) / 2;

            Rectangle destRect = new Rectangle(x, yPos, newWidth, newHeight);
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            e.Graphics.DrawImage(image, destRect);

            yPos += 70;
        }

        /// <summary>
        /// Wraps value into pieces of one receipt line each. A word is appended while the current
        /// piece's length plus the word's length is under 28; otherwise the piece is stored and a
        /// new one starts. Every piece begins with a space, and a single word is never split, so a
        /// piece can exceed 28. Example: "Chicken tikka masala with rice" gives " Chicken tikka
        /// masala with" (26 + 4 = 30 holds "rice" back) and " rice". An empty value yields one
        /// piece " ", and a first word of 28 or more characters yields an empty first piece.
        /// </summary>
        public List<string> GetChunks(string value)
        {
            List<string> chunks = new List<string>();

            string[] words = value.Split(' ');

            string chunk = string.Empty;

            foreach (string word in words)
            {
                if (chunk.Length + word.Length < 28)
                {
                    chunk += " " + word;
                }
                else
                {
                    chunks.Add(chunk);
                    chunk = " " + word;
                }
            }

            // Split returns at least one element and each word adds at least a space, so the last
            // piece is always non-empty and is always added here.
            if (chunk.Length > 0)
            {
                chunks.Add(chunk);
            }

            return chunks;
        }

        /// <summary>
        /// Draws the whole receipt top to bottom in one pass. HasMorePages is never set, so the
        /// receipt is one page however long the order is. Blank PrintLine calls are the line feeds,
        /// each moving the cursor 20. The x, y overloads and the ref PrintCenterText draw without
        /// moving. An item's first row is drawn first and fed after, while continuation rows are
        /// fed first and then drawn.
        /// </summary>
        private void PrintReceipt(object sender, PrintPageEventArgs e)
        {
            PrintLogo(e);

            // This is the same cached image PrintLogo used. Without one, the organisation name
            // takes its place and moves 50; with one, a further 50 is added below the 70 the logo
            // already moved.
            Image? image = Cache.LogoCached;
            if (image == null)
            {
                PrintOrganisationName(ref e);
            }
            else
            {
                yPos += 50;
            }


            PrintLine(ref e, "");
            PrintLine(ref e, "");
            PrintCenterText(ref e, _receipt.organisation.address);
            PrintLine(ref e, "");

            PrintCenterText(ref e, _receipt.organisation.telephone);

            PrintLine(ref e, "");

            // The receipt number is 40pt in an 80-high box, but the cursor moves only 50; the two
            // blank lines after it add the remaining space.
            PrintReceiptId(ref e, _receipt.customerReceiptNumber.ToString());

            PrintLine(ref e, "");
            PrintLine(ref e, "");
            PrintCenterText(ref e, "--------------------------------------------------------------------");

            // The order type uses the by-value overload: 16pt, centred, advancing 40. The dashed
            // rules around it do not move the cursor, so the lower rule lands at the new y.
            yPos += 10;
            PrintCenterText(e, _receipt.transactionType);
            PrintCenterText(ref e, "--------------------------------------------------------------------");

            PrintLine(ref e, "");
            PrintCenterText(ref e, _receipt.paymentType);
            PrintLine(ref e, "");
            PrintCenterText(ref e, _receipt.user);
            PrintLine(ref e, "");
            PrintLine(ref e, "");
            PrintCenterText(ref e, TimeHelper.GetDateTime12Hr(_receipt.createdAt));

            PrintLine(ref e, "");
            PrintCenterText(ref e, "======================");
            PrintLine(ref e, "");


            // Header

            PrintLineSmallFont(ref e, "Qty", xPos, yPos);
            // Column headings sit at x 0, 40 and 240 on one 9pt row. The blank line and dashed
            // rule after them each move down 20.
            PrintLineSmallFont(ref e, "Product", xPos + 40, yPos);
            PrintLineSmallFont(ref e, "£", xPos + 240, yPos);
            PrintLine(ref e, "");
            PrintDots(e);


            // Each row prints its quantity and the first piece of the product description on one
            // line, with the line price (price times quantity) right-aligned. Further pieces go
            // below at x 25. Discount rows are also in _receipt.rows, so they pass through this
            // loop as well as the discount section after it.
            foreach (Row row in _receipt.rows)
            {
                PrintLine(ref e, row.qty.ToString() + "  ", xPos, yPos);

                List<string> chunks = GetChunks(row.product.description);

                PrintLine(ref e, chunks.First(), xPos + 25, yPos);
                PrintRightText(ref e, Formatter.FormatPrice(row.price * row.qty));

                if (chunks.Count() > 1)
                {
                    foreach (string chunk in chunks.Skip(1))
                    {
                        PrintLine(ref e, "");
                        PrintLine(ref e, chunk, xPos + 25, yPos);
                    }
                }

                // For each option, its first piece and its price times the row quantity share a
                // line, followed by its other pieces. Next come the row's variations and extras
                // whose optionId equals this option's id, in 12pt regular. Variations or extras
                // whose optionId matches none of the row's options are not printed.
                if (row.options.Any())
                {
                    
                    PrintLine(ref e, "");

                    foreach (Option option in row.options)
                    {
                        PrintLine(ref e, "  ", xPos, yPos);

                        List<string> optionChunks = GetChunks(option.description);

                        PrintLine(ref e, optionChunks.First(), xPos + 25, yPos);
                        PrintRightText(ref e, Formatter.FormatPrice(option.price * row.qty));

                        PrintLine(ref e, "");

                        if (optionChunks.Count() > 1)
                        {
                            foreach (string chunk in optionChunks.Skip(1))
                            {
                                PrintLine(ref e, chunk, xPos + 25, yPos);
                                PrintLine(ref e, "");
                            }
                        }

                        if (row.variations.Any())
                        {
                            foreach (Variation variation in row.variations)
                            {
                                if (variation.optionId != option.id)
                                {
                                    continue;
                                }

                                List<string> variationsChunks = GetChunks(variation.description);

                                foreach (string chunk in variationsChunks)
                                {
                                    PrintPlainLine(ref e, chunk, xPos + 25, yPos);
                                    PrintLine(ref e, "");
                                }
                            }
                        }

                        if (row.extras.Any())
                        {
                            foreach (Extra extra in row.extras)
                            {
                                if (extra.optionId != option.id)
                                {
                                    continue;
                                }

                                List<string> extraChunks = GetChunks(extra.description);

                                foreach (string chunk in extraChunks)
                                {
                                    PrintPlainLine(ref e, chunk, xPos + 25, yPos);
                                    PrintLine(ref e, "");
                                }
                            }
                        }


                    }

                }

                // Instructions, common options and notes each feed first and then draw, so every
                // piece gets its own row below the item. Common options are indented to x 10
                // instead of 25.
                if (row.instructions.Any())
                {
                    foreach (Instruction instruction in row.instructions)
                    {

                        List<string> instructionChunks = GetChunks(instruction.description);

                        foreach (string chunk in instructionChunks)
                        {
                            PrintLine(ref e, "");
                            PrintPlainLine(ref e, chunk, xPos + 25, yPos);
                        }
                    }
                }

                if (row.commonOptions.Any())
                {
                    foreach (string commonOption in row.commonOptions)
                    {
                        List<string> commonOptionChunks = GetChunks(commonOption);

                        foreach (string chunk in commonOptionChunks)
                        {
                            PrintLine(ref e, "");
                            PrintPlainLine(ref e, chunk, xPos + 10, yPos);
                        }
                    }
                }

                // GetChunks returns a lone space for empty notes. The Trim check skips it, so a
                // row without notes adds no blank line.
                List<string> notesChunks = GetChunks(row.notes);

                foreach (string chunk in notesChunks)
                {
                    if (chunk.Trim().Length == 0)
                    {
                        continue;
                    }
                    PrintLine(ref e, "");
                    PrintPlainLine(ref e, chunk, xPos + 25, yPos);
                }

                // A line feed after every row separates one item from the next.
                PrintLine(ref e, "");
            }


            // Rows flagged as discounts print each string of their description list on its own row
            // at x 25, below all items.
            List<Row> discounts = _receipt.rows.Where(r => r.isDiscount).ToList();

            if (discounts.Any())
            {
                foreach (Row discount in discounts)
                {
                    foreach (string item in discount.description)
                    {
                        PrintLine(ref e, "");
                        PrintPlainLine(ref e, item, xPos + 25, yPos);
                    }
                }
            }

            // The total box is 40 high, but PrintTotalText does not move the cursor; the two blank
            // lines after it add that 40.
            PrintTotalText(ref e, "Total: " + Formatter.FormatPrice(_receipt.total));


            PrintLine(ref e, "");
            PrintLine(ref e, "");

            // The exact transactionType text selects the customer block. "Delivery" prints the
            // name, each address line wrapped by GetChunks, the postcode and the telephone.
            // "Collection" prints the name and telephone. Any other type prints the name only when
            // table is non-empty. Each PrintDelivery line is 25pt and advances 40.
            if (_receipt.transactionType == "Delivery")
            {
                PrintLine(ref e, "");
                PrintLine(ref e, "");

                PrintDelivery(ref e, _receipt.customer.name);
                foreach (string address in _receipt.customer.addressLines)
                {
                    List<string> addressLines = GetChunks(address);

                    foreach (string addressLine in addressLines)
                    {
                        PrintDelivery(ref e, addressLine);
                    }
                }
                PrintDelivery(ref e, _receipt.customer.postcode);
                PrintDelivery(ref e, _receipt.customer.telephone);
            }
            else if (_receipt.transactionType == "Collection")
            {
                PrintLine(ref e, string.Empty);
                PrintDelivery(ref e, _receipt.customer.name);
                PrintDelivery(ref e, _receipt.customer.telephone);
            }
            else if (_receipt.table.Length > 0)
            {
                PrintLine(ref e, string.Empty);
                PrintLine(ref e, string.Empty);
                PrintDelivery(ref e, _receipt.customer.name);
            }


            // The website and end comment close the receipt, and the three trailing blank lines
            // leave 60 units below them.
            PrintLine(ref e, "");
            PrintCenterText(ref e, _receipt.organisation.website);

            PrintLine(ref e, "");
            PrintCenterText(ref e, _receipt.endComment);
            PrintLine(ref e, "");
            PrintLine(ref e, "");
            PrintLine(ref e, "");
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
        /// Draws 9pt text at the cursor and advances 20. With an empty string it is the line feed
        /// used throughout PrintReceipt.
        /// </summary>
        private void PrintLine(ref PrintPageEventArgs e, string data)
        {
            e.Graphics.DrawString(data, _font, _sb, xPos, yPos);

            yPos += 20;
        }

        private void PrintPlainLine(ref PrintPageEventArgs e, string data, int x, int y)
        {
            e.Graphics.DrawString(data, _bigFont, _sb, x, y);
        }

        /// <summary>
        /// Draws 12pt bold text at the given point without moving the cursor. PrintReceipt pairs it
        /// with PrintRightText so both share one row.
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
        /// Centres 9pt text in a 300 by 20 box at the cursor without moving it. Longer text runs
        /// past the box rather than being cut.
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
        /// Centres 25pt text in a 300 by 40 box and advances 50.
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
        /// Right-aligns 12pt bold text to end at x 280, bottom-aligned in a 20-high box at the
        /// cursor, without moving the cursor.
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
            StringFormat format = new StringFormat(StringFormatFlags.NoClip);
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Far;

            e.Graphics.DrawString(data, _totalFont, Brushes.Black, textRect, format);
            e.Graphics.DrawRectangle(Pens.White, textRect);
        }

        /// <summary>
        /// Selected over the ref overload by passing e by value. It centres 16pt bold text in a 280
        /// by 40 box and then moves the cursor down 40.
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

        /// <summary>
        /// Centres the organisation name at 25pt in a 300 by 80 box and advances 50.
        /// </summary>
        private void PrintOrganisationName(ref PrintPageEventArgs e)
        {
            Rectangle textRect = new Rectangle(xPos, yPos, 300, 80);
            StringFormat format = new StringFormat(StringFormatFlags.NoClip);
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            e.Graphics.DrawString(_receipt.organisation.name, _titleFont, Brushes.Black, textRect, format);
            e.Graphics.DrawRectangle(Pens.White, textRect);

            yPos += 50;
        }

        /// <summary>
        /// Centres 25pt text in a 300 by 40 box and advances 40. Each customer detail line is drawn
        /// this way.
        /// </summary>
        private void PrintDelivery(ref PrintPageEventArgs e, string data)
        {
            Rectangle textRect = new Rectangle(xPos, yPos, 300, 40);
            StringFormat format = new StringFormat(StringFormatFlags.NoClip);
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            e.Graphics.DrawString(data, _titleFont, Brushes.Black, textRect, format);
            e.Graphics.DrawRectangle(Pens.White, textRect);

            yPos += 40;
        }

        /// <summary>
        /// Centres the 40pt receipt number in a 300 by 80 box, but advances only 50.
        /// </summary>
        private void PrintReceiptId(ref PrintPageEventArgs e, string text)
        {
            Rectangle textRect = new Rectangle(xPos, yPos, 300, 80);
            StringFormat format = new StringFormat(StringFormatFlags.NoClip);
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            e.Graphics.DrawString(text, _receiptNumberFont, Brushes.Black, textRect, format);
            e.Graphics.DrawRectangle(Pens.White, textRect);

            yPos += 50;
        }

    }
}
