/*
 * Reads the bearer token from the current HTTP request and hands it to SecurityJwtHelper to find
 * the signed-in user's id. Both members work only while a request is being handled.
 */
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace CustomerSubscriptionDashBoard.Helpers
{
    public class HttpRequestHelper
    {
        private readonly IHttpContextAccessor HttpContextAccessor;
        private readonly SecurityJwtHelper SecurityJwt;
        public HttpRequestHelper(IHttpContextAccessor httpContextAccessor, SecurityJwtHelper securityJwt)
        {
            HttpContextAccessor = httpContextAccessor;
            SecurityJwt = securityJwt;
        }

        /// <summary>
        /// Splits the Authorization header on spaces and returns the second piece, so "Bearer abc"
        /// gives "abc". A missing header throws NullReferenceException, and a value with no space
        /// throws IndexOutOfRangeException.
        /// </summary>
        public string GetUserAccessToken()
        {
            string? jwtToken = HttpContextAccessor.HttpContext!.Request.Headers["Authorization"];
            string[] tokenSplits = jwtToken!.Split(" ");
            return tokenSplits[1];
        }

        /// <summary>
        /// Re-reads the header on every access. The result is whatever SecurityJwtHelper returns
        /// for the token.
        /// </summary>
        public string? CurrentUserId 
        {
            get { return SecurityJwt.GetUserIdByAccessToken(GetUserAccessToken()); }
        }
    }
}
