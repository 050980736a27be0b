/*
 * Contract for checking landing pages and emailing about pages that are down.
 */
using System.Threading.Tasks;

namespace CustomerSubscriptionDashBoard.Services
{
    public interface ILandingPageService
    {
        public Task CheckLandingPage();
        public Task SendEmailDownPages();
    }
}
