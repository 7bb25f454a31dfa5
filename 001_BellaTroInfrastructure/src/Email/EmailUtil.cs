/*
 * Sends plain-text mail without blocking the caller: SendEmail builds the message and queues a
 * thread-pool item, which sends it through a default-configured SmtpClient and logs any failure.
 * CreateEmailBody separately fills a template file with values.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Threading;
using System.Web.Hosting;
using NLog;
using SmtpClient = System.Net.Mail.SmtpClient;

namespace BellaTro.Infrastructure.Email
{
    public class EmailUtil
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void SendEmail(string fromAddress, string fromName, string toAddress, string subject, string body)
        {
            var email = new MailMessage(fromAddress, toAddress, subject, body) { IsBodyHtml = false};
            if(!string.IsNullOrEmpty(fromName))
                email.From = new MailAddress(fromAddress,fromName);

            // SendEmail returns before delivery, so a send failure never reaches the caller; it
            // only appears in the log.
            ThreadPool.QueueUserWorkItem(delegate { SendEmailOnBackground(email); });
        }

        private static void SendEmailOnBackground(MailMessage email)
        {
            // The parameterless SmtpClient takes its host and port from the application's mail
            // settings configuration.
            using (SmtpClient smtp = new SmtpClient())
            {
                try
                {
                    smtp.Send(email);
                }
                catch (Exception e)
                {
                    Logger.Error("Email sending operation failed with [To: {0}] and [Subject: {1}] and [Body: {2}] was not uploaded to server with  [Exception message: {3}].",
                        email.To, email.Subject, email.Body, e.ToString());
                }
            }
        }

        public static string CreateEmailBody(string formatFilePath, string[] emailValues)
        {
            string body;
            var formatLocation = HostingEnvironment.MapPath(formatFilePath);

            if (!File.Exists(formatLocation)) return null;

            using (var sr = new StreamReader(formatLocation))
            {
                body = sr.ReadToEnd();
            }

            // Placeholders such as {0} are replaced by emailValues in order; e.g. a template "Dear
            // {0}" with ["x"] gives "Dear x", while a {1} with a one-item array throws
            // FormatException.
            return string.Format(body, emailValues);
        }
    }
}
