/*
 * Ties a customer id to a list of pipModel lines; the list stays null unless it is assigned.
 */
using System.Collections.Generic;

namespace DrariVan.Models
{
    public class order_details_head
    {
        public string customer_id { get; set; }
        public List<pipModel> line { get; set; }
    }
}
