/*
 * Holds the notification totals for one date, plus an optional time they were last updated.
 */
using CustomerSubscriptionDashBoard.DTOs;

namespace CustomerSubscriptionDashBoard.Models
{
    public class NotifyTotalModel
    {
        public DateTime date { get; set; }
        public List<NotifyTotalDTO> totals { get; set; }
        public DateTime? updateDateTime { get; set; }
    }
}
