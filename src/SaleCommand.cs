/*
 * Carries a sale request's POS transaction id, type, base amount and tip, all as strings.
 */
namespace BelriZo
{
    public class SaleCommand
    {
        public string txnPosTxnId { get; set; }
        public string txnType { get; set; }

        public string txnAmtBase { get; set; }
        public string txnAmtTip { get; set; }
    }
}
