/*
 * Holds one order line as text fields plus two int counts, which read 0 when never assigned
 * because they are not nullable.
 */
namespace DrariVan.Models
{
    public class BlockLines
    {
        public string order_id { get; set; }
        public string order_date { get; set; }
        public string pipcode { get; set; }
        public string product_description { get; set; }
        public string required_qty { get; set; }
        public string supplier_comments { get; set; }
        public int recordsTotal { get; set; }
        public int recordsFiltered { get; set; }
    }
}
