/*
 * Declares IRenravelService, an interface with no members.
 */
namespace CustomerSubscriptionDashBoard.Services
{
    public interface IRenravelService
    {
    }
}
