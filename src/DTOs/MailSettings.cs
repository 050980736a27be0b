/*
 * SMTP connection settings read by MailService: the account address and password double as login
 * and Sender, and Host and Port are the server.
 */
namespace CustomerSubscriptionDashBoard.DTOs
{
    public class MailSettings
    {
        public string Mail { get; set; }
        public string DisplayName { get; set; }
        public string Password { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
    }
}
