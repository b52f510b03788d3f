/*
 * One receipt as the page sends it: the printers with their copy counts, the shop, receipt number,
 * transaction and payment type, user, rows, total, customer, table and closing comment.
 */
using System;
using System.Collections.Generic;

namespace BelriZo
{
    public class Receipt
    {
        /// <summary>
        /// The tests send "ejectCashDrawer" here to have the drawer pulsed and the receipt stored,
        /// with nothing printed.
        /// </summary>
        public string tag { get; set; } = "";
        public List<PrinterSettings> printerSettings { get; set; } = new List<PrinterSettings>();
        public Organisation organisation { get; set; } = new Organisation();
        public int customerReceiptNumber { get; set; } = 0;
        public string transactionType { get; set; } = "";
        public string paymentType { get; set; } = "";
        public string user { get; set; } = "";
        public DateTime createdAt { get; set; }
        public List<Row> rows { get; set; } = new List<Row>();
        public decimal total { get; set; } = 0;
        public Customer customer { get; set; } = new Customer();
        public string table { get; set; } = "";
        public string endComment { get; set; } = "";
    }
}
