/*
 * Holds one date's counts for three kinds of product plus a stored total, which is not summed from
 * them here.
 */
namespace DrariVan.Models
{
    public class GraphModels
    {
        public string created_date { get; set; }
        public int generic_product { get; set; }
        public int pi_product { get; set; }
        public int other_product { get; set; }
        public int totalProduct { get; set; }
    }
}
