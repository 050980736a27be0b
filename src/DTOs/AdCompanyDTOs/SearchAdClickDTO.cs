/*
 * Search criteria for ad clicks: a from/to date range plus service, phone and an optional ad
 * company filter.
 */
namespace CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs
{
    public class SearchAdClickDTO
    {
        public DateTime from { get; set; }
        public DateTime to { get; set; }
        public Guid serviceId {  get; set; }
        public string phoneNumber { get; set; }
        /// <summary>
        /// Defaults to null when no company is given.
        /// </summary>
        public Guid? adCompanyId { get; set; } = null;
    }
}
