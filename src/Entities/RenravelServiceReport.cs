/*
 * Stored day-level subscription totals for one service: new, unsubscribed, total count and amount,
 * with the date split into Day, Month and Year.
 */
namespace CustomerSubscriptionDashBoard.Entities
{
    public class RenravelServiceReport
    {
        public int Id { get; set; }
        public Guid ServiceId { get; set; }
        public Service? Service { get; set; }
        public int Day { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
        public int TotalNew {  get; set; }
        public int TotalUnsub { get; set; }
        public int Total { get; set; }
        public decimal TotalAmount { get; set; }
        public DateTime UpdateDate { get; set; }

    }
}
