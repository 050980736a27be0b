/*
 * Sends one HTML email through SMTP using MailKit. The message is built from a MailRequest with
 * the Sender taken from MailSettings, uploaded files are attached from memory, then the client
 * connects, authenticates with the configured account, sends and disconnects.
 */
using CustomerSubscriptionDashBoard.DTOs;
using CustomerSubscriptionDashBoard.Services;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Extensions.Options;
using MimeKit;

namespace CustomerSubscriptionDashBoard.Helpers
{
    public class MailService : IMailService
    {
        private readonly MailSettings _mailSettings;

        public MailService(IOptions<MailSettings> mailSettings)
        {
            _mailSettings = mailSettings.Value;
        }

        public async Task SendEmailAsync(MailRequest mailRequest)
        {
            var email = new MimeMessage
            {
                Sender = MailboxAddress.Parse(_mailSettings.Mail)
            };
            email.To.Add(MailboxAddress.Parse(mailRequest.ToEmail));
            email.Subject = mailRequest.Subject;
            var builder = new BodyBuilder();
            // Each non-empty file is read fully into a byte array. ContentType.Parse throws if the
            // file's content type is malformed.
            if (mailRequest.Attachments != null)
            {
                byte[] fileBytes;
                foreach (var file in mailRequest.Attachments)
                {
                    if (file.Length > 0)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            file.CopyTo(ms);
                            fileBytes = ms.ToArray();
                        }
                        builder.Attachments.Add(file.FileName, fileBytes, ContentType.Parse(file.ContentType));
                    }
                }
            }
            // The From address is fixed here, separately from the configured Sender.
            email.From.Add(new MailboxAddress("zendavel", "info@zendavel.co"));

            builder.HtmlBody = mailRequest.Body;
            email.Body = builder.ToMessageBody();
            using var smtp = new SmtpClient();
            try
            {
                // SecureSocketOptions.Auto lets MailKit pick TLS handling from the port. A connect
                // or login failure is rethrown as a plain Exception with only the original
                // message.
                smtp.Connect(_mailSettings.Host, _mailSettings.Port, SecureSocketOptions.Auto);
                smtp.Authenticate(_mailSettings.Mail, _mailSettings.Password);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            // If sending throws, Disconnect is skipped, and the using declaration still disposes
            // the client.
            await smtp.SendAsync(email);
            smtp.Disconnect(true);
        }
    }
}
