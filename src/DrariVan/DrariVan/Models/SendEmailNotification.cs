/*
 * Pairs a numeric user id with a sending flag that is kept as free text.
 */
namespace DrariVan.Models
{
    public class SendEmailNotification
    {

        public int Userid { get; set; }
        public string Sendingflag { get; set; }
    }
}
