using System.IO;
using PritaVel.Helper;
using Xunit;

namespace PritaVel.Tests
{
    public class MailHelperTests : TempDirectory
    {
        /// <summary>
        /// Host, credentials, subject and HTML body are fixed; only the listener's port, the
        /// addresses and the attachment vary.
        /// </summary>
        private static bool Send(SmtpListener server, string from, string to, string attachment, out string info)
        {
            return MailHelper.SendMail("<h1>Printer report</h1>", "127.0.0.1", server.Port, false, "user", "password",
                from, to, "Printer report", attachment, out info);
        }

        [Fact]
        public void SendMail_DeliversAnHtmlMailWithAttachmentToEveryRecipient()
        {
            var attachment = Path.Combine(Folder, "report.csv");
            File.WriteAllText(attachment, "ip,total\n127.0.0.2,123456\n");
            using (var server = new SmtpListener())
            {
                string info;
                // The recipient list is split on ";", and each address reaches the listener as its
                // own recipient.
                Assert.True(Send(server, "monitor@example.com", "a@example.com;b@example.com", attachment, out info));

                Assert.Equal("INFO:Send Email successfully.", info);
                Assert.Equal(new[] { "<a@example.com>", "<b@example.com>" }, server.Recipients);
                Assert.Contains("text/html", server.Data);
                Assert.Contains("report.csv", server.Data);
                // The success message returned in info is also the last line of the mail log.
                Assert.EndsWith("] - INFO:Send Email successfully.", File.ReadAllText(LogFile("MailLogs.txt")).Trim());
                // The attachment is released once the mail is sent.
                File.Open(attachment, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
        }

        [Fact]
        public void SendMail_MalformedSenderStopsTheMail()
        {
            using (var server = new SmtpListener())
            {
                string info;
                Assert.False(Send(server, "not an address", "a@example.com", null, out info));

                // Nothing reached the listener's data, and the same error text returned in info
                // was written to the log.
                Assert.StartsWith("ERROR:", info);
                Assert.Null(server.Data);
                Assert.Contains(info, File.ReadAllText(LogFile("MailLogs.txt")));
            }
        }

        [Fact]
        public void SendMail_MalformedRecipientIsLoggedAndTheMailStillGoes()
        {
            using (var server = new SmtpListener())
            {
                string info;
                Assert.True(Send(server, "monitor@example.com", "not an address;b@example.com", null, out info));

                // Only the well-formed address receives the mail; the log holds the ERROR line for
                // the bad address first and the result of the send second.
                Assert.Equal(new[] { "<b@example.com>" }, server.Recipients);
                var log = File.ReadAllLines(LogFile("MailLogs.txt"));
                Assert.Contains("] - ERROR:", log[0]);
                Assert.Equal(2, log.Length);
            }
        }
    }
}
