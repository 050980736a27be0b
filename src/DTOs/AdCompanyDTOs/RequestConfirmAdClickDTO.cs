/*
 * Identifies a click by clickId and pairs it with the service and phone number it should be
 * confirmed against.
 */
namespace CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs
{
    public class RequestConfirmAdClickDTO
    {
        public string clickId { get; set; }
        public Guid serviceId { get; set; }
        public string phoneNumber { get; set; }   
    }
}
