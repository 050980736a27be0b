/*
 * Holds an incoming ad click and turns it into a new AdCompanyClick entity stamped with the local
 * time of creation.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs
{
    public class CreateCompanyClickDTO
    {
        public string clickId { get; set; }
        public string? phoneNumber { get; set; }
        public Guid? serviceId { get; set; }
        public string? url { get; set; }

        public Guid adCompanyId { get; set; }


        /// <summary>
        /// CreateDate, Day, Year and Month each read DateTime.Now separately. Status is not set, so
        /// it keeps its enum default, and serviceId, phoneNumber and url may stay null.
        /// </summary>
        public AdCompanyClick GetEntity() 
        {
            return new AdCompanyClick
            {
                ClickId = clickId,
                PhoneNumber = phoneNumber,
                serviceId = serviceId,
                Url = url,
                AdCompanyId = adCompanyId,
                CreateDate = DateTime.Now,
                Day = DateTime.Now.Day,
                Year = DateTime.Now.Year,
                Month = DateTime.Now.Month
            };
                
        }
    }
}
