/*
 * The end-of-day summary as the page sends it: start and end times, money totals and order-type
 * counts held as text, plus the per-item breakdown.
 */
using System.Collections.Generic;

namespace BelriZo
{
    public class EOD
    {
        public string Start { get; set; } = "";
        public string End { get; set; } = "";
        public string Total { get; set; } = "";
        public string Cash { get; set; } = "";
        public string Card { get; set; } = "";
        public string EatIn { get; set; } = "";
        public string TakeOut { get; set; } = "";
        public string Collection { get; set; } = "";
        public string Delivery { get; set; } = "";
        public List<Breakdown> breakdown { get; set; } = new List<Breakdown>();
    }
}
