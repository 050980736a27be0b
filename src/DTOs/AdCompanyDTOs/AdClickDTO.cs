/*
 * Turns a stored ad click into a flat display record of strings and a date, and GetDTO is how one
 * is built from an AdCompanyClick entity.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs
{
    public class AdClickDTO
    {
        public string clickId { get; set; }
        public DateTime createDate { get; set; }
        public string adCompanyName { get; set; }
        public string serviceName { get; set; }
        public string phoneNumber {  get; set; }
        public string statusName { get; set; }

        /// <summary>
        /// Returns null for a null entity. AdCompany must be loaded or this throws
        /// NullReferenceException. A missing Service or PhoneNumber becomes an empty string, and
        /// Status is shown by its enum member name.
        /// </summary>
        public static AdClickDTO? GetDTO(AdCompanyClick? entity) 
        {
            if (entity != null)  
            {
                return new AdClickDTO
                {
                    clickId = entity.ClickId,
                    createDate = entity.CreateDate,
                    adCompanyName = entity.AdCompany!.Name,
                    serviceName = entity.Service == null ? "" : entity.Service.Name,
                    phoneNumber = entity.PhoneNumber == null ? "" : entity.PhoneNumber,
                    statusName = entity.Status.ToString()
                };
            }
            return null;
        }

    }
}
