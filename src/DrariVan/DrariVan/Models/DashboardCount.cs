/*
 * Groups three integer totals, each of which reads 0 until it is set.
 */
namespace DrariVan.Models
{
    public class DashboardCount
    {
        public int OrderSubmitted { get; set; }
        public int ProductSubmitted { get; set; }
        public int OutOfStockLines { get; set; }
    }
}
