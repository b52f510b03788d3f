/*
 * The shop details on a receipt: name, logo URL, address, telephone and website.
 */
namespace BelriZo
{
    public class Organisation
    {
        public string name { get; set; } = "";
        public string logo { get; set; } = "";
        public string address { get; set; } = "";
        public string telephone { get; set; } = "";
        public string website { get; set; } = "";
    }
}
