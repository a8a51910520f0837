/*
 * Carries a login name and password with a customer id and company name, all as plain strings.
 */
namespace DrariVan.Models
{
    public class UserModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string customer_id { get; set; }
        public string company_name { get; set; }
     
    }
}
