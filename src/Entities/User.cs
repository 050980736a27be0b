/*
 * Identity user extended with an Active flag and a creation date.
 */
using Microsoft.AspNetCore.Identity;

namespace CustomerSubscriptionDashBoard.Entities
{
    public class User : IdentityUser
    {
        public bool Active { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
