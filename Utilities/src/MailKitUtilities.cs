/*
 * Sends a plain-text notification whose body is the text, then a line break, then the optional
 * stack string. It connects to a fixed relay on port 25 without TLS, sends, and disconnects with a
 * QUIT. Any failure is written to debug output only and never reaches the caller.
 */
using System;

namespace Utilities
{
    using MailKit.Net.Smtp;
    using MailKit.Security;
    using MimeKit;
    using System.Diagnostics;
    public static class MailKitUtilities
    {
        public static void SendEMail(string subject, string text, string stack="")
        {
            MimeMessage message = new MimeMessage();

            message.From.Add(new MailboxAddress("Develop", "no.reply@mail.example"));
            message.To.Add(new MailboxAddress("support", "support@mail.example"));

            message.Subject = subject;
            message.Body = new TextPart("plain") { Text = text + "\r\n" + stack };

           
            using (var client = new MailKit.Net.Smtp.SmtpClient())
            {
                try
                {
                    client.CheckCertificateRevocation = true;
                    client.Connect("smtp-relay.mail.example", 25, SecureSocketOptions.None);

                    client.Send(message);

                    client.Disconnect(true);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                }
                
            }
        }
    }
}
