/*
 * Exercises the contact endpoint end to end. A form is posted to the API, and the outcome is
 * checked through the returned flag and the mail that reached the test SMTP server. xUnit builds a
 * new instance per test, so each test gets its own random query type. An address registered in one
 * test therefore never serves another.
 */
using System.Net.Http.Json;
using System.Threading.Tasks;
using DrariVan.Models;

namespace DrariVan.Tests
{
    [Collection("api")]
    public class ContactTests
    {
        private readonly ApiFixture api;
        private readonly Contacts contact = new Contacts
        {
            Contact_acno = "AC-17", Contact_email = "pharmacist@example.com", Contact_name = "Ann Pharmacist", Contact_comments = "Please call about the invoice",
            Contact_querytype = ApiFixture.NewId("Query"), Request_callback = "Yes", customer_id = "C17", Visit_Startdate = "2026-12-24", Visit_Time = "10:30", Created_by = "ann"
        };

        public ContactTests(ApiFixture api)
        {
            this.api = api;
        }

        private async Task<string> Submit()
        {
            var response = await api.Client.PostAsJsonAsync("api/Contact/SubmitContactForm", contact);
            return (await response.Content.ReadFromJsonAsync<SendEmailNotification>()).Sendingflag;
        }

        [Fact]
        public async Task SubmitContactForm_MailsEveryFieldToTheQueryTypesAddress()
        {
            string address = ApiFixture.NewId("contact") + "@example.com";
            // Registers the address for this test's query type, which the service's lookup then
            // finds.
            api.Exec("insert into `lxmco-yshi-data`.yshid_category_email values (@p0, @p1)", contact.Contact_querytype, address);

            Assert.Equal("Yes", await Submit());
            string mail = api.Mail(address);
            Assert.Contains("Subject: PRIVAREL - Contact Request - " + contact.Contact_querytype, mail);
            foreach (string field in new[] { contact.Contact_acno, contact.Contact_email, contact.Contact_name, contact.Contact_comments, contact.Request_callback, contact.customer_id, contact.Visit_Startdate, contact.Visit_Time, contact.Created_by })
                Assert.Contains(field, mail);
        }

        [Fact]
        public async Task SubmitContactForm_QueryTypeWithNoAddress_AnswersNo()
        {
            // No address row exists for this query type, so the lookup leaves the recipient empty
            // and the send fails.
            Assert.Equal("No", await Submit());
        }
    }
}
