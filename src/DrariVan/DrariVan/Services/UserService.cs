/*
 * Authenticates client users, replaces or resets their passwords and mails generated passwords,
 * all against a MySQL user table reached through the LogicProcessorNode connection string. The
 * constructor copies the connection string and SMTP settings into static fields, so every instance
 * sees the values from the most recently constructed one. Each method opens its own connection,
 * passes user input as command parameters and compares passwords through MySQL's PASSWORD()
 * function. Errors are written with ErrorLog.LogErrorToLogFile and then rethrown. ForgetPassword
 * relies on email_password to deliver the new password before it commits.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;
using MySql.Data.MySqlClient;
using DrariVan.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Threading.Tasks;

namespace DrariVan.Services
{
    public class UserService
    {
        private readonly IHostingEnvironment _env;
        /// <summary>
        /// Each constructor call overwrites the static connection string and mail settings for all
        /// instances. They stay null until one UserService has been constructed.
        /// </summary>
        public static string LogicProcessorNode;
        public static string EmailFrom, E_Username, E_Password, E_Host, E_Port;

        public UserService(IHostingEnvironment env,IOptions<ConnectionStringModels> connection,IOptions<Email_ConfigurationModels> Email_Config)
        {
            _env = env;
            LogicProcessorNode = connection.Value.LogicProcessorNode;
            EmailFrom = Email_Config.Value.EmailFrom;
            E_Username = Email_Config.Value.Username;
            E_Password = Email_Config.Value.Password;
            E_Host = Email_Config.Value.Host;
            E_Port = Email_Config.Value.Port;
        }

        /// <summary>
        /// Works in three steps on one connection: confirm the user id and password match, stamp
        /// the matching row's last-changed fields, then read the customer id and company name. A
        /// failed match or update returns a UserModel with no fields set rather than throwing.
        /// </summary>
        public async Task<UserModel> UserLogin(string username,string password)
        {
            UserModel objReturn = new UserModel();
            try
            {

                using (MySqlConnection conn = new MySqlConnection(LogicProcessorNode))
                {
                    conn.Open();
                    string strcommand = string.Empty;
                    // Selects a constant only to learn whether a row matches. The stored password
                    // is compared with PASSWORD() applied to the supplied one.
                    strcommand = strcommand + " select 'y' from `jaltavo-yshi-data`.yshid_client_users where yshidcu_user_id=@username  ";
                    strcommand = strcommand + " and yshidcu_password = PASSWORD(@password) ";
                    MySqlCommand cmd = new MySqlCommand();
                    cmd.Connection = conn;
                    cmd.CommandText = strcommand;
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@password", password);
                    cmd.Prepare();
                    cmd.CommandType = CommandType.Text;
                    MySqlDataReader myReader;
                    // The reader is never closed directly. Closing the connection below ends it,
                    // which is needed because the connection cannot run another command while a
                    // reader is open.
                    myReader = (MySqlDataReader)await cmd.ExecuteReaderAsync();
                    if (myReader.HasRows == true)
                    {
                        conn.Close();
                        string strcommand1 = string.Empty;
                        // Uses the same user id and password match as the check, so it normally
                        // updates the rows just found.
                        strcommand1 += " UPDATE `jaltavo-yshi-data`.yshid_client_users SET yshidcu_last_changed_date=now(), yshidcu_last_changed_by='login' WHERE ";
                        strcommand1 = strcommand1 + " yshidcu_user_id=@username and yshidcu_password=PASSWORD(@password) ";

                        conn.Open();
                        MySqlCommand cmd1 = new MySqlCommand();
                        cmd1.Connection = conn;
                        cmd1.CommandText = strcommand1;
                        cmd1.Parameters.AddWithValue("@username", username);
                        cmd1.Parameters.AddWithValue("@password", password);
                        cmd1.Prepare();
                        cmd1.CommandType = CommandType.Text;
                        int i = 0;
                        i = await cmd1.ExecuteNonQueryAsync();
                        // A zero count skips the lookup and leaves the returned model empty, even
                        // though the credentials matched.
                        if (i > 0)
                        {
                            conn.Close();
                            string StrCommand2 = string.Empty;
                            // Joins the user to its client header by the customer id column to get
                            // the company name.
                            StrCommand2 += " select yshidcu_yshich_id, yshich_name from `jaltavo-yshi-data`.yshid_client_users, ";
                            StrCommand2 += " `jaltavo-yshi-data`.yshid_client_headers where yshidcu_user_id = @username ";
                            StrCommand2 += " and yshidcu_password = PASSWORD(@password) and yshich_id = yshidcu_yshich_id ";

                            DataTable dt = new DataTable();
                            conn.Open();
                            using (MySqlDataAdapter da = new MySqlDataAdapter(StrCommand2, conn))
                            {
                                da.SelectCommand.Parameters.AddWithValue("@username", username);
                                da.SelectCommand.Parameters.AddWithValue("@password", password);
                                await da.FillAsync(dt);
                            }
                            if (dt.Rows.Count > 0)
                            {
                                // If several rows match, each one overwrites the fields, so the
                                // last row wins. The supplied plain password is also stored on the
                                // model.
                                foreach (DataRow dr in dt.Rows)
                                {
                                    objReturn.customer_id = Convert.ToString(dr["yshidcu_yshich_id"]);
                                    objReturn.company_name = Convert.ToString(dr["yshich_name"]);
                                    objReturn.Username = username;
                                    objReturn.Password = password;
                                }
                            }
                            conn.Close();
                        }
                    }

                }

            }
            catch(Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "UserLogin()", ex.ToString());
                throw;
            }
            return objReturn;
        }

        /// <summary>
        /// Replaces the password of the row matching both user id and email with a random one,
        /// mails it, and only then commits. Returns false when no row matches.
        /// </summary>
        public async Task<bool> ForgetPassword(string username, string email)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(LogicProcessorNode))
                {
                    // Six random bytes give a 12-character uppercase hex password.
                    string newPassword = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(6));
                    string strcommand = string.Empty;
                    strcommand += "update `jaltavo-yshi-data`.yshid_client_users set yshidcu_password = PASSWORD(@newPassword)";

                    strcommand = strcommand + " where yshidcu_user_id =@username and yshidcu_email_id=@email";
                    conn.Open();
                    using MySqlTransaction transaction = conn.BeginTransaction();
                    MySqlCommand cmd = new MySqlCommand();
                    cmd.Connection = conn;
                    cmd.Transaction = transaction;
                    cmd.CommandText = strcommand;
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@email", email);
                    cmd.Parameters.AddWithValue("@newPassword", newPassword);
                    cmd.Prepare();
                    cmd.CommandType = CommandType.Text;
                    int result = 0;
                    result = await cmd.ExecuteNonQueryAsync();
                    if (result > 0)
                    {
                        // Sending comes before Commit, so if email_password throws, the
                        // transaction is disposed uncommitted and the stored password stays as it
                        // was.
                        email_password(newPassword, email);
                        transaction.Commit();
                        return true;
                    }
                    else
                    {
                        // The uncommitted transaction is disposed at the end of the using block.
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "ForgetPassword()", ex.ToString());
                throw ex;
            }

        }

        /// <summary>
        /// Sets a new password for the user matched by user id and customer id, without checking
        /// the current password. Returns true when the update reports at least one affected row.
        /// </summary>
        public async Task<bool> ResetPassword(string username, string Password, string customerid)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(LogicProcessorNode))
                {
                    string strcommand = string.Empty;
                    strcommand = strcommand + "update `jaltavo-yshi-data`.yshid_client_users set yshidcu_password = PASSWORD(@Password)";
                    strcommand = strcommand + "where yshidcu_user_id = @username and yshidcu_yshich_id = @customerid";
                    conn.Open();
                    MySqlCommand cmd = new MySqlCommand();
                    cmd.Connection = conn;
                    cmd.CommandText = strcommand;
                    cmd.Parameters.AddWithValue("@Password", Password);
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@customerid", customerid);
                    cmd.Prepare();
                    cmd.CommandType = CommandType.Text;
                    int result = 0;
                    result = await cmd.ExecuteNonQueryAsync();
                    if (result > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "ResetPassword()", ex.ToString());
                throw ex;
            }

        }

        /// <summary>
        /// Sends the password in an HTML mail over SSL using the configured SMTP settings and
        /// returns an empty list. Failures are logged and rethrown to the caller.
        /// </summary>
        public List<SendEmailNotification> email_password(string Password, string email)
        {

            List<SendEmailNotification> List_objectResult = new List<SendEmailNotification>();

            try
            {
                using MailMessage mail = new MailMessage();
                mail.To.Add(email);
                mail.From = new MailAddress(EmailFrom, "PRIVAREL Service", System.Text.Encoding.UTF8);
                mail.IsBodyHtml = true;
                mail.Subject = "PRIVAREL Forget Password";
                System.Text.StringBuilder sbMessage = new System.Text.StringBuilder();
                // The body opens with a pre tag so the AppendLine breaks show as separate lines in
                // the HTML mail.
                sbMessage.AppendLine("<pre>Dear Team,");
                sbMessage.AppendLine(" ");
                sbMessage.AppendLine("Your Reset Password is " + Password + ".");
                sbMessage.AppendLine(" ");
                sbMessage.AppendLine("-- ");
                sbMessage.AppendLine("Thanks,");
                sbMessage.AppendLine(" ");
                mail.Body = sbMessage.ToString();
                mail.BodyEncoding = System.Text.Encoding.UTF8;
                mail.Priority = MailPriority.High;
                using SmtpClient client = new SmtpClient();
                client.Credentials = new System.Net.NetworkCredential(E_Username, E_Password);
                client.Host = E_Host;
                // E_Port must be numeric text, or Convert.ToInt32 throws and the mail is not sent.
                client.Port = Convert.ToInt32(E_Port);
                client.EnableSsl = true;
                // Send blocks until the SMTP exchange completes, so ForgetPassword's async method
                // waits here synchronously.
                client.Send(mail);
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "email_password()", ex.ToString());
                throw;
            }

            return List_objectResult;

        }

   

    }
}
