/*
 * Implements IRenravelService by keeping the SettingsHelper options from dependency injection, an
 * HttpClient, and two fixed SPay endpoints, one for a provider public key and one for login.
 */
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.Helpers;
using Microsoft.Extensions.Options;
using System.Net.Http.Json;
using System.Text.Json;
namespace CustomerSubscriptionDashBoard.Services
{
    public class RenravelService : IRenravelService
    {
        private readonly SettingsHelper _appSettings;
        HttpClient client = new HttpClient();
        private readonly string ProviderKeyApi = "http://203.0.113.10/SPayAPI/Service/GetPublicKey/";
        private readonly string RenravelLogInApi = "http://203.0.113.10/SPayAPI/Service/Login/";
        
        public RenravelService(IOptions<SettingsHelper> appSettings)
        {
            // Value is read once, in the constructor, and that instance is kept for the life of
            // the service.
            _appSettings = appSettings.Value;
        }
    }
}
