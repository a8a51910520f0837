/*
 * Represents one order line with its status, required and received quantities and line sequence
 * number, with every value except the counts held as a string.
 */
using System;

namespace DrariVan.Models
{
    public class OrdersModels
    {
        public string order_id { get; set; }
        public string order_date { get; set; }
        public string order_status { get; set; }
        public string pipcode { get; set; }
        public string product_description { get; set; }
        public string required_qty { get; set; }
        public string qty_received { get; set; }
        public string line_seqNo { get; set; }
        /// <summary>
        /// Nullable, so these counts are null rather than 0 when not set.
        /// </summary>
        public Int32? recordsTotal { get; set; }
        public Int32? recordsFiltered { get; set; }
    }
}
