/*
 * Exercises the e-mail helpers against real local infrastructure. A loopback TCP listener on port
 * 2525 acts as a minimal SMTP server, so SendEmail's session can be captured as text. The send
 * test therefore expects the settings to point the SMTP client at that port. An ASP.NET
 * application host built in a temporary directory gives CreateEmailBody an HttpContext and a
 * virtual root for '~/' template paths. The test calls into that host through a MarshalByRefObject
 * runner.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using BellaTro.Infrastructure.Email;
using Xunit;

namespace BellaTroTests
{
    /// <summary>E-mail sending through the settings' SMTP host and template filling in an ASP.NET host.</summary>
    public class EmailTests
    {
        /// <summary>
        /// ApplicationHost creates this runner inside the hosted application domain. Deriving from
        /// MarshalByRefObject lets the test call it through a proxy, so Create runs with that
        /// domain's virtual path setup.
        /// </summary>
        public class EmailBodyRunner : MarshalByRefObject
        {
            public string Create(string formatFilePath, string[] values)
            {
                // Gives the current thread a request context so code that needs
                // HttpContext.Current finds one. The empty page and query plus TextWriter.Null
                // mean no response is produced.
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", TextWriter.Null));
                return EmailUtil.CreateEmailBody(formatFilePath, values);
            }
        }

        [Fact]
        public async Task SendEmailDeliversToTheSmtpHostOfTheSettings()
        {
            // The fixed port must match the SMTP port in the settings file. If another process
            // holds it, Start throws and the test fails before anything is sent.
            var listener = new TcpListener(IPAddress.Loopback, 2525);
            listener.Start();
            try
            {
                // Accepting on a pool thread lets SendEmail run synchronously on this one. Receive
                // returns the whole session log once the client sends QUIT or closes the
                // connection.
                var received = Task.Run(() => Receive(listener));

                EmailUtil.SendEmail("reports@bellatro.local", "BellaTro Reports", "ada@example.org", "Report ready", "Your report is ready.");

                // Bounds the wait at 30 seconds, so a client that never connects fails with a
                // message instead of hanging. WhenAny yields the received task only if it finished
                // first.
                Assert.True(await Task.WhenAny(received, Task.Delay(TimeSpan.FromSeconds(30))) == received, "no message reached the SMTP listener");
                var message = await received;
                // RCPT TO comes from the envelope commands, while the Subject and the quoted
                // display-name header come from the DATA block, so both phases of the session are
                // checked.
                Assert.Contains("RCPT TO:<ada@example.org>", message);
                Assert.Contains("Subject: Report ready", message);
                Assert.Contains("\"BellaTro Reports\" <reports@bellatro.local>", message);
                Assert.Contains("Your report is ready.", message);
            }
            finally
            {
                // Stopping the listener in finally releases port 2525 even when an assertion
                // fails.
                listener.Stop();
            }
        }

        [Fact]
        public void CreateEmailBodyFillsTheTemplateOfTheHostAndGivesNullWithoutOne()
        {
            // The directory from SheetBuilder.TempDir becomes the physical root of the hosted
            // application.
            var dir = SheetBuilder.TempDir();
            var bin = Directory.CreateDirectory(Path.Combine(dir, "bin")).FullName;
            // The hosted domain loads assemblies from its own bin folder. The test assembly (for
            // the runner type), the EmailUtil assembly and NLog are copied there for that reason.
            foreach (var assembly in new[] { typeof(EmailTests).Assembly, typeof(EmailUtil).Assembly, typeof(NLog.LogManager).Assembly })
                File.Copy(assembly.Location, Path.Combine(bin, Path.GetFileName(assembly.Location)));
            File.WriteAllText(Path.Combine(dir, "welcome.txt"), "Dear {0}, your report {1} is ready.");

            // Returns a proxy to a runner in the new domain whose virtual root '/' maps to dir, so
            // '~/welcome.txt' resolves to the file written above.
            var runner = (EmailBodyRunner)ApplicationHost.CreateApplicationHost(typeof(EmailBodyRunner), "/", dir);

            // Placeholders are filled in order: the first value replaces {0} and 'book.xlsx'
            // replaces {1}.
            Assert.Equal("Dear Ada, your report book.xlsx is ready.", runner.Create("~/welcome.txt", new[] { "Ada", "book.xlsx" }));
            // A template path with no file behind it yields null rather than an exception.
            Assert.Null(runner.Create("~/missing.txt", new[] { "Ada" }));
        }

        /// <summary>
        /// Minimal SMTP responder that records each line it receives. It answers DATA with 354 and
        /// QUIT with 221, and every other command with 250.
        /// </summary>
        private static string Receive(TcpListener listener)
        {
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                // A 30-second read timeout makes ReadLine throw if the client stalls mid-session.
                // The exception then surfaces through the awaited task instead of blocking
                // forever.
                stream.ReadTimeout = 30000;
                var log = new StringBuilder();
                // SMTP clients wait for the server greeting before sending their first command, so
                // this must be written first.
                writer.WriteLine("220 localhost");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    log.AppendLine(line);
                    // Commands are matched case-insensitively because SMTP verbs are not case
                    // sensitive.
                    var command = line.ToUpperInvariant();
                    if (command.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 go ahead");
                        // Message lines are logged until the lone '.' terminator. Dot-stuffed
                        // lines are kept as sent, which is enough for the Contains checks.
                        while ((line = reader.ReadLine()) != null && line != ".")
                            log.AppendLine(line);
                        writer.WriteLine("250 queued");
                    }
                    else if (command.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 bye");
                        // Breaking after 221 ends the session, and the using blocks then close the
                        // connection.
                        break;
                    }
                    else
                    {
                        writer.WriteLine("250 OK");
                    }
                }
                return log.ToString();
            }
        }
    }
}
