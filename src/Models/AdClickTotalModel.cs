/*
 * Carries the ad-click totals for one date, plus an optional time those totals were last updated.
 */
using CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs;
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.Models
{
    public class AdClickTotalModel
    {
        public DateTime date { get; set; }
        public List<TotalAdClickDTO> totals { get; set; }
        public DateTime? updateDateTime { get; set; }
    }
}
