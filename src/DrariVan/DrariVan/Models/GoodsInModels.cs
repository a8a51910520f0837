/*
 * Describes one goods-in line, from the requested and confirmed quantities to the supplier
 * response and status, with every value except the counts held as a string.
 */
using System;

namespace DrariVan.Models
{
    public class GoodsInModels
    {
        public string customer_id { get; set; }
        public string created_date { get; set; }
        public string order_id { get; set; }
        public string alias { get; set; }
        public string product_id { get; set; }
        public string qty_requested { get; set; }
        public string qty_confirmed { get; set; }
        public string supplier { get; set; }
        public string rsp_message { get; set; }
        public string product_description { get; set; }
        public string status { get; set; }
        public string orr_seqno { get; set; }
        public string orderflag { get; set; }
        /// <summary>
        /// These counts are nullable, so they stay null rather than 0 when unset, unlike the int
        /// counts in BlockLines.
        /// </summary>
        public Int32? recordsTotal { get; set; }
        public Int32? recordsFiltered { get; set; }
    }
}
