using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;

namespace CustomerSubscriptionDashBoard.Helpers
{
    /// <summary>
    /// Issues and reads the access tokens of dashboard users, signed with SettingsHelper's Secret.
    /// </summary>
    public class SecurityJwtHelper
    {
        private readonly SymmetricSecurityKey key;

        public SecurityJwtHelper(IOptions<SettingsHelper> appSettings)
        {
            key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(appSettings.Value.Secret));
        }

        public string GetAccessTokenById(string id)
        {
            var token = new JwtSecurityToken(
                claims: [new Claim(ClaimTypes.NameIdentifier, id)],
                expires: DateTime.UtcNow.AddHours(5),
                signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        /// <summary>
        /// The user id of a valid token; an invalid or expired token throws.
        /// </summary>
        public string? GetUserIdByAccessToken(string token)
        {
            var principal = new JwtSecurityTokenHandler().ValidateToken(token, new TokenValidationParameters
            {
                ValidateIssuer = false,
                ValidateAudience = false,
                IssuerSigningKey = key
            }, out _);
            return principal.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        }

        /// <summary>
        /// Whether the token is a valid, unexpired token of this helper's that names a user.
        /// </summary>
        public bool IsValid(string? token)
        {
            try
            {
                return token != null && GetUserIdByAccessToken(token) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
