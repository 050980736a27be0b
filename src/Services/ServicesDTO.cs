/*
 * Request and response shapes for the SPay provider-key and login exchanges; both responses report
 * a status flag, a numeric responseCode and a responseMessage.
 */
namespace CustomerSubscriptionDashBoard.Services
{
    public class GetproviderKeyRequestDTO
    {
         public string providerKey { get; set; }
    }

    public class SPayLoginRequestDTO
    {
        public string login { get; set; }
        public string password { get; set; }
    }

    public class GetProviderKeyResultDTO 
    {
        public string publicKey { get; set; } 
        public string responseMessage { get; set; } 
        public bool status { get; set; } 
        public int responseCode { get; set; } 
    }

    public class sPayLoginResponseDTO
    {
        public string password { get; set; } 
        public int providerID { get; set; } 
        /// <summary>
        /// expireDate is a plain string, so any caller that needs a date must parse it.
        /// </summary>
        public string expireDate { get; set; } 
        public string responseMessage { get; set; } 
        public string token { get; set; } 
        public bool status { get; set; } 
        public int responseCode { get; set; } 
    }
}
