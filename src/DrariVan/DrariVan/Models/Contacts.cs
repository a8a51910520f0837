/*
 * Request body for the contact form, with every field a string except Id.
 */
namespace DrariVan.Models
{
    public class Contacts
    {
        /// <summary>
        /// Id and Res_Msg bind from the body, but ContactController never passes them to the
        /// service.
        /// </summary>
        public int Id { get; set; }
        public string Contact_acno { get; set; }
        public string Contact_email { get; set; }
        public string Contact_name { get; set; }
        public string Contact_comments { get; set; }
        public string Contact_querytype { get; set; }
        public string Request_callback { get; set; }
        public string customer_id { get; set; }
        public string Res_Msg { get; set; }
        public string Visit_Startdate { get; set; }
        public string Visit_Time { get; set; }
        public string Created_by { get; set; }
    }
}
