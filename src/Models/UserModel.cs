/*
 * Turns a submitted user name and password into a User entity that keeps only a hash of the
 * password.
 */
using CustomerSubscriptionDashBoard.Entities;
using Microsoft.AspNetCore.Identity;

namespace CustomerSubscriptionDashBoard.Models
{
    public class UserModel
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public User GetEntity ()
        { 
            User user = new User();
            user.UserName = UserName;
            // A null password gives a null hash; otherwise ASP.NET Core Identity's PasswordHasher
            // hashes it with the new user as context.
            user.PasswordHash = Password == null ? null : new PasswordHasher<User>().HashPassword(user, Password);
            user.CreatedDate = DateTime.Now;
            return user;
        }
    }
}
