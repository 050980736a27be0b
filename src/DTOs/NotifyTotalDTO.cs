/*
 * Totals for one service on a date at day, month and year scope, with new and unsubscribed counts.
 * GetReport turns the day-level figures into a RenravelServiceReport row.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.DTOs
{
    public class NotifyTotalDTO
    {
        public DateTime date { get; set; }
        public Service service { get; set; }
        public int totalDay { get; set; }
        public decimal totalPriceDay { get; set; }
        public int totalMonth { get; set; }
        public decimal totalPriceMonth { get; set; }
        public int totalYear { get; set; }
        public decimal totalPriceYear { get; set; }
        public int totalNew { get; set; }
        public int totalUnsubscription { get; set; }
        public DateTime? updateDate { get; set; }

        /// <summary>
        /// Only the day totals, new count and unsubscribed count are saved. The month and year
        /// totals and updateDate are dropped. service must be non-null for its Id, and UpdateDate
        /// is the current UTC time.
        /// </summary>
        public RenravelServiceReport GetReport()
        {
            return new RenravelServiceReport
            {
                Total = totalDay,
                TotalAmount = totalPriceDay,
                TotalUnsub = totalUnsubscription,
                TotalNew = totalNew,
                ServiceId = service.Id,
                Day = date.Day,
                Month = date.Month,
                Year = date.Year,
                UpdateDate = DateTime.UtcNow
            };
        }
    }
}
