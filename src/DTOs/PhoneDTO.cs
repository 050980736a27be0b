/*
 * Pairs a phone number with a token, and GetDTO builds one from a bare phone string.
 */
namespace CustomerSubscriptionDashBoard.DTOs
{
    public class PhoneDTO
    {
        public string token { get; set; }   
        public string phone { get; set; }

        /// <summary>
        /// Returns null for a null phone. Otherwise only phone is set and token stays null.
        /// </summary>
        public static PhoneDTO? GetDTO(string phone) 
        {
            if (phone != null) 
            {
                return new PhoneDTO
                {
                    phone = phone,
                };
            }
            return null;
        }
    }
}
