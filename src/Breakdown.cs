/*
 * One named count in the end-of-day summary's breakdown list.
 */
namespace BelriZo
{
    public class Breakdown
    {
        public string name { get; set; } = "";
        public int count { get; set; } = 0;
    }
}
