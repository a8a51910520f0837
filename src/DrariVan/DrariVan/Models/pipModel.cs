/*
 * Pairs a code with a quantity, both kept as unparsed strings.
 */
namespace DrariVan.Models
{
    public class pipModel
    {
        public string Pip_Code { get; set; }
        public string Qty { get; set; }
    }
}
