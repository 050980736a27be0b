/*
 * Contract for sending one email asynchronously, as described by a MailRequest.
 */
using CustomerSubscriptionDashBoard.DTOs;
using System.Threading.Tasks;

namespace CustomerSubscriptionDashBoard.Services
{
    public interface IMailService
    {
        public Task SendEmailAsync(MailRequest mailRequest);
    }
}
