/*
 * Carries mail-sending settings; Port is kept as a string, so it is not checked as a number here.
 */
namespace DrariVan.Models
{
    public class Email_ConfigurationModels
    {
        public string EmailFrom { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Host { get; set; }
        public string Port { get; set; }
    }
}
