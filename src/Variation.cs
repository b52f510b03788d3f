/*
 * A variation chosen on a receipt row, with an option id and text.
 */
namespace BelriZo
{
    public class Variation
    {
        public int optionId { get; set; } = 0;
        public string description { get; set; } = "";
    }
}
