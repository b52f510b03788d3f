/*
 * A free-text instruction attached to a receipt row.
 */
namespace BelriZo
{
    public class Instruction
    {
        public string description { get; set; } = "";
    }
}
