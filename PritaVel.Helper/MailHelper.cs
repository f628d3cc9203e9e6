/*
 * Sends one HTML email over SMTP with optional file attachments, returning success and passing a
 * status text out through info. Each outcome is also written to the mail log through LogHelper.
 * Private helpers log the result of an asynchronous send and list the host's IP addresses.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using System.IO;
using System.Linq;


namespace PritaVel.Helper
{
    public class MailHelper
    {
        public static bool SendMail(string smtpBody, string smtpServer, int smtpServerPort, bool smtpServerSsl,
            string smtpUser,
            string smtpUserPassword, string smtpFrom, string smtpTo,
            string smtpSubject, string attachPath, out string info)
        {
            var mail = new MailMessage();
            try
            {
                // Recipients are separated by ';'; an address that fails to parse is logged and
                // skipped, so the mail still goes to the others.
                var to = smtpTo.Split(';');
                foreach (var toUser in to)
                {
                    try
                    {
                        var mailAddress = new MailAddress(toUser);
                        mail.To.Add(mailAddress);
                    }
                    catch (FormatException ex)
                    {
                        // info is set here only to be logged; every return path assigns it again.
                        info = string.Format("ERROR:{0}", ex.Message);
                        LogHelper.WriteMailLogToFile(info);
                    }
                    catch (Exception ex)
                    {
                        info = string.Format("ERROR:{0}", ex.Message);
                        LogHelper.WriteMailLogToFile(info);
                    }
                }

                try
                {
                    // Without a valid sender there is nothing to send, so an invalid From ends the
                    // call with false.
                    var mailAddress = new MailAddress(smtpFrom);
                    mail.From = mailAddress;
                }
                catch (Exception ex)
                {
                    info = string.Format("ERROR:{0}", ex.Message);
                    LogHelper.WriteMailLogToFile(info);
                    return false;
                }

                mail.Subject = smtpSubject;
                mail.SubjectEncoding = Encoding.UTF8;
                mail.Body = smtpBody;
                mail.BodyEncoding = Encoding.UTF8;
                mail.IsBodyHtml = true;
                mail.Priority = MailPriority.Normal;

                if (!string.IsNullOrEmpty(attachPath))
                {
                    // Attachment paths are separated by ',', unlike recipients; a missing file
                    // throws and the outer catch returns false with the full exception text.
                    var attachs = attachPath.Split(',');
                    foreach (var attach in attachs)
                    {
                        var attachData = new Attachment(attach, MediaTypeNames.Application.Octet);
                        var disposition = attachData.ContentDisposition;
                        // Copies the file's creation, modification and access times into the
                        // attachment's content disposition.
                        disposition.CreationDate = File.GetCreationTime(attach);
                        disposition.ModificationDate = File.GetLastWriteTime(attach);
                        disposition.ReadDate = File.GetLastAccessTime(attach);
                        mail.Attachments.Add(attachData);
                    }
                }

                var client = new SmtpClient();
                client.Credentials = new NetworkCredential(smtpUser, smtpUserPassword);
                client.Port = smtpServerPort;
                client.Host = smtpServer;
                client.EnableSsl = smtpServerSsl;

                try
                {
                    client.Send(mail);
                    info = "INFO:Send Email successfully.";
                    LogHelper.WriteMailLogToFile(info);
                    return true;
                }
                catch (SmtpException ex)
                {
                    // An SMTP failure also reports the inner exception's message when there is
                    // one.
                    info = "ERROR:Send Email Error." + ex.Message + "\r\n";
                    if (ex.InnerException != null)
                    {
                        info = info + "\r\n" + ex.InnerException.Message;
                    }

                    LogHelper.WriteMailLogToFile(info);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Catches other failures, for example no valid recipients or an unreadable
                // attachment, and logs the whole exception, not just its message.
                info = "ERROR: Send Email Error." + ex;
                LogHelper.WriteMailLogToFile(info);
                return false;
            }
            finally
            {
                // The attachments hold their files open until they are disposed.
                foreach (var attachment in mail.Attachments)
                {
                    attachment.Dispose();
                }
                mail.Dispose();
            }
        }

        private static void SendCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            // Expects the async send's user state to be the recipient address string, which
            // appears in the log line.
            var toAddress = (string) e.UserState;

            if (e.Cancelled)
            {
                LogHelper.WriteMailLogToFile(string.Format("INFO:[{0}] Send canceled.", toAddress));
            }

            // A cancelled send logs two lines: the cancel notice and then this result line.
            LogHelper.WriteMailLogToFile(e.Error != null
                ? string.Format("ERROR:[{0}] {1}", toAddress, e.Error)
                : "INFO:Message sent.");
        }

        private static string GetLocalIpAddress()
        {
            // Joins every address for the local host name with ';' and trims the trailing ';', so
            // two addresses give "a;b" and none gives an empty string.
            return Dns.GetHostEntry(Dns.GetHostName()).AddressList.Aggregate("",
                (current, t) => current + t +";").TrimEnd(';');
        }
    }
}
