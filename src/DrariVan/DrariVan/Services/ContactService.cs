/*
 * Sends a contact request as an e-mail. SubmitContactForm looks up the address registered for the
 * query type in the category e-mail table, builds a plain-text body from every form field and
 * sends it over SMTP with SSL. The connection string and SMTP settings come from the options
 * passed to the constructor and are stored in static fields, so every instance shares them and
 * each construction rewrites them. Any failure, from the lookup to the send, is written to the
 * error log and leaves the answer at "No". Only a completed send turns it to "Yes".
 */
using System;
using System.Data;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;
using MySql.Data.MySqlClient;
using DrariVan.Models;

namespace DrariVan.Services
{
    public class ContactService
    {
        private readonly IHostingEnvironment _env;
        public static string LogicProcessorNode;
        public static string EmailFrom;
        public static string E_Username;
        public static string E_Password;
        public static string E_Host;
        /// <summary>
        /// Kept as text. SubmitContactForm converts it to an int only at send time, so a
        /// non-numeric value surfaces there as an exception that its catch handles.
        /// </summary>
        public static string E_Port;

        public ContactService(IHostingEnvironment env, IOptions<ConnectionStringModels> connection, IOptions<Email_ConfigurationModels> Email_Config)
        {
            _env = env;
            LogicProcessorNode = connection.Value.LogicProcessorNode;
            EmailFrom = Email_Config.Value.EmailFrom;
            E_Username = Email_Config.Value.Username;
            E_Password = Email_Config.Value.Password;
            E_Host = Email_Config.Value.Host;
            E_Port = Email_Config.Value.Port;
        }

        //Send the contact request by e-mail to the address registered for the query type
        public async Task<SendEmailNotification> SubmitContactForm(string contact_acno, string contact_email, string contact_name, string contact_comments, string contact_querytype, string request_callback, string customer_id, string visit_startdate, string visit_time, string created_by)
        {
            SendEmailNotification Result = new SendEmailNotification();
            // Set before the try so that every failure path returns "No".
            Result.Sendingflag = "No";
            try
            {
                string email = string.Empty;
                using (MySqlConnection node = new MySqlConnection(LogicProcessorNode))
                {
                    node.Open();
                    string query = "select yshice_email_address as email from `lxmco-yshi-data`.yshid_category_email where yshice_category=@type ";
                    DataTable dtEmail = new DataTable();
                    using (MySqlDataAdapter da = new MySqlDataAdapter(query, node))
                    {
                        da.SelectCommand.Parameters.AddWithValue("@type", contact_querytype);
                        await da.FillAsync(dtEmail);
                    }
                    // If several rows match the query type, the loop keeps the last one's address.
                    // If none match, email stays empty, adding it as a recipient throws, and the
                    // catch turns that into a "No" answer.
                    foreach (DataRow dr in dtEmail.Rows)
                    {
                        email = Convert.ToString(dr["email"]);
                    }
                    node.Close();
                }
                using MailMessage mail = new MailMessage();
                mail.To.Add(email);
                mail.From = new MailAddress(EmailFrom, "PRIVAREL Service", Encoding.UTF8);
                mail.Subject = " PRIVAREL - Contact Request - " + contact_querytype;
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Dear Team,");
                sb.AppendLine(" ");
                sb.AppendLine("Account No: " + contact_acno);
                sb.AppendLine("Customer Id: " + customer_id);
                sb.AppendLine("Name: " + contact_name);
                sb.AppendLine("E-mail: " + contact_email);
                sb.AppendLine("Query Type: " + contact_querytype);
                sb.AppendLine("Request Callback: " + request_callback);
                sb.AppendLine("Visit Date: " + visit_startdate);
                sb.AppendLine("Visit Time: " + visit_time);
                sb.AppendLine("Comments: " + contact_comments);
                sb.AppendLine("Created By: " + created_by);
                sb.AppendLine(" ");
                sb.AppendLine("-- ");
                sb.AppendLine("Thanks,");
                mail.Body = sb.ToString();
                mail.BodyEncoding = Encoding.UTF8;
                using (SmtpClient smtp = new SmtpClient())
                {
                    smtp.Credentials = new NetworkCredential(E_Username, E_Password);
                    smtp.Host = E_Host;
                    smtp.Port = Convert.ToInt32(E_Port);
                    smtp.EnableSsl = true;
                    smtp.Send(mail);
                }
                // Reached only when Send returns without throwing.
                Result.Sendingflag = "Yes";
            }
            catch (Exception ex)
            {
                // Nothing is rethrown. The caller learns of the failure only through the "No"
                // flag, and the details go to the log under this method's name.
                ErrorLog.LogErrorToLogFile(_env, "SubmitContactForm()", ex.ToString());
            }
            return Result;
        }
    }
}
