/*
 * The product a receipt row is for, known only by its description.
 */
namespace BelriZo
{
    public class Product
    {
        public string description { get; set; } = "";
    }
}
