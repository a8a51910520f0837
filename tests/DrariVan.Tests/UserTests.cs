/*
 * Integration tests drive the user endpoints over HTTP through a shared fixture. Because xUnit
 * builds a new instance for each test, every test starts with its own user and customer inserted
 * straight into the database. It then logs in, asks for a forgotten-password mail or resets a
 * password, and checks both the HTTP answer and the stored row. A login is read back as a
 * UserModel, where a null customer_id marks a refused login. The outage tests rebuild the host
 * with one setting redirected, to see how failures reach the caller.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DrariVan.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace DrariVan.Tests
{
    [Collection("api")]
    public class UserTests
    {
        private readonly ApiFixture api;
        private readonly string user, email, customer;

        public UserTests(ApiFixture api)
        {
            this.api = api;
            user = ApiFixture.NewId("u");
            // The email is derived from the user id, so ForgetPassword calls can send a matching
            // username and email pair.
            email = user + "@example.com";
            customer = ApiFixture.NewId("C");
            api.Customer(customer);
            // yshidcu_yshich_id ties the user to the customer that login later answers as
            // customer_id. The password 'secret' is stored through the database's PASSWORD()
            // function, not as plain text.
            api.Exec("insert into `jaltavo-yshi-data`.yshid_client_users (yshidcu_user_id, yshidcu_password, yshidcu_email_id, yshidcu_yshich_id) values (@p0, PASSWORD('secret'), @p1, @p2)", user, email, customer);
        }

        /// <summary>
        /// The password is URL-encoded because values such as 1234@abcd hold characters that are
        /// reserved in a query string.
        /// </summary>
        private Task<UserModel> Login(string name, string password) =>
            api.Client.GetFromJsonAsync<UserModel>($"api/User/UserLogin?Username={name}&Password={WebUtility.UrlEncode(password)}");

        [Fact]
        public async Task UserLogin_AnswersTheCustomerAndStampsTheLogin()
        {
            var result = await Login(user, "secret");

            Assert.Equal(customer, result.customer_id);
            Assert.Equal("Test Pharmacy", result.company_name);
            // A successful login also writes "login" into yshidcu_last_changed_by, which shows
            // that it updated the row.
            Assert.Equal("login", api.Scalar("select yshidcu_last_changed_by from `jaltavo-yshi-data`.yshid_client_users where yshidcu_user_id = @p0", user));
            // the request lines, with the password in their URL, stay out of the server's log
            Assert.False(api.Services.GetRequiredService<ILoggerFactory>().CreateLogger("Microsoft.AspNetCore.Hosting.Diagnostics").IsEnabled(LogLevel.Information));
        }

        [Fact]
        public async Task UserLogin_WrongPasswordOrUnknownUser_AnswersNoCustomer()
        {
            // A wrong password and an unknown user both still come back as a model, and only
            // customer_id is null. The status code therefore does not tell the two cases apart.
            Assert.Null((await Login(user, "wrong")).customer_id);
            Assert.Null((await Login("nobody" + user, "secret")).customer_id);
        }

        [Fact]
        public async Task ForgetPassword_SetsANewPasswordAndMailsIt()
        {
            var response = await api.Client.GetAsync($"api/User/ForgetPassword?username={user}&email={email}");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string mail = api.Mail(email);
            Assert.Contains("Subject: PRIVAREL Forget Password", mail);
            // Takes the generated password from the mail body. If the text does not match, the
            // group is empty and the following login fails its assertion.
            string password = Regex.Match(mail, @"Your Reset Password is (\w+)\.").Groups[1].Value;
            Assert.Equal(customer, (await Login(user, password)).customer_id);
            Assert.Null((await Login(user, "1234@abcd")).customer_id);
        }

        [Fact]
        public async Task ForgetPassword_UnknownUserOrEmail_IsNotFound()
        {
            var wrongEmail = await api.Client.GetAsync($"api/User/ForgetPassword?username={user}&email=other@example.com");
            var wrongUser = await api.Client.GetAsync($"api/User/ForgetPassword?username=nobody{user}&email={email}");

            Assert.Equal(HttpStatusCode.NotFound, wrongEmail.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, wrongUser.StatusCode);
            // The failed requests must leave the original password in place.
            Assert.Equal(customer, (await Login(user, "secret")).customer_id);
        }

        [Fact]
        public async Task LoginAndForgetPassword_DatabaseOrMailServerDown_AreErrorsAndKeepThePassword()
        {
            // Pointing the database at port 1 on localhost, or the mail server at port 1, leaves
            // it unreachable. Both endpoints then answer NotFound.
            Assert.Equal(HttpStatusCode.NotFound, await Outage("ConnectionStrings:LogicProcessorNode", "server=localhost;port=1", $"api/User/UserLogin?Username={user}&Password=secret"));
            Assert.Equal(HttpStatusCode.NotFound, await Outage("Email_Configuration:Port", "1", $"api/User/ForgetPassword?username={user}&email={email}"));
            Assert.Equal(customer, (await Login(user, "secret")).customer_id);
        }

        // The status of a call to the API with one setting pointing where nothing listens
        private async Task<HttpStatusCode> Outage(string setting, string value, string url)
        {
            // WithWebHostBuilder builds a separate host with just this setting overridden.
            // Disposing it when the method ends leaves the shared fixture's host untouched.
            using var broken = api.WithWebHostBuilder(b => b.UseSetting(setting, value));
            return (await broken.CreateClient().GetAsync(url)).StatusCode;
        }

        [Fact]
        public async Task ResetPassword_ChangesThePasswordOfTheCustomersUserOnly()
        {
            // The X prefix gives a customer id that does not own this user, so the call must be
            // refused with NotFound.
            var otherCustomer = await api.Client.GetAsync($"api/User/ResetPassword?Username={user}&Password=other&customer_id=X{customer}");
            var response = await api.Client.GetAsync($"api/User/ResetPassword?Username={user}&Password=newsecret&customer_id={customer}");

            Assert.Equal(HttpStatusCode.NotFound, otherCustomer.StatusCode);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(customer, (await Login(user, "newsecret")).customer_id);
            Assert.Null((await Login(user, "secret")).customer_id);
        }
    }
}
