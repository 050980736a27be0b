/*
 * Stored ad click tied to an ad company, with optional phone, service and URL. The creation date
 * is also kept as separate Year, Month and Day integers.
 */
namespace CustomerSubscriptionDashBoard.Entities
{
    public class AdCompanyClick
    {
        public int Id { get; set; }
        public string ClickId { get; set; }
        public string? PhoneNumber { get; set; }
        public Guid? serviceId { get; set; }
        public string? Url { get; set; }
        public DateTime CreateDate { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }

        public Guid AdCompanyId { get; set; }
        public AdCompany? AdCompany { get; set; }

        public Service? Service { get; set; }

        /// <summary>
        /// Left at its enum default when created through CreateCompanyClickDTO.
        /// </summary>
        public ClickStatus Status { get; set; }
    }
}
