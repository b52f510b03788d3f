/*
 * An extra chosen on a receipt row, with an option id and text.
 */
namespace BelriZo
{
    public class Extra
    {
        public int optionId { get; set; } = 0;
        public string description { get; set; } = "";
    }
}
