/*
 * One outgoing email: recipient, subject, an HTML body and optional uploaded files.
 */
namespace CustomerSubscriptionDashBoard.DTOs
{
    public class MailRequest
    {
        public string ToEmail { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// May be null. MailService skips a null list and any zero-length file.
        /// </summary>
        public List<IFormFile> Attachments { get; set; }
    }
}
