/*
 * Stored daily ad click totals for one service and ad company, keyed by separate Day, Month and
 * Year integers rather than a date.
 */
namespace CustomerSubscriptionDashBoard.Entities
{
    public class AdClickReport
    {
        public int Id { get; set; }
        public Guid ServiceId { get; set; }
        public Guid AdCompanyId { get; set; }

        /// <summary>
        /// Optional navigations. TotalAdClickDTO.GetTotal needs both loaded.
        /// </summary>
        public Service? Service { get; set; }
        public AdCompany? AdCompany { get; set; }

        public int Day { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
        public int TotalClick { get; set; }
        public int TotalConfirm { get; set; }
        public int TotalConversion { get; set; }
        public int ClickConversionByMonth { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
