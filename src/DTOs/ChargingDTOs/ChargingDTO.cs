/*
 * Holds charging counts for one service as of a date: today's count, the month's count and the
 * year's count.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.DTOs.ChargingDTOs
{
    public class ChargingDTO
    {
        public Service service {  get; set; }
        public DateTime date {  get; set; }
        public int todayCharging {  get; set; }
        public int monthCharging { get; set; }
        public int yearCharging { get; set; }
    }
}
