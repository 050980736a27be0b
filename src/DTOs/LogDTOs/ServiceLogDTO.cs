/*
 * Wraps a service id and a charging total and builds a ChargingServiceLog row for the current day.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.DTOs.LogDTOs
{
    public class ServiceLogDTO
    {
        public Guid serviceId { get; set; }
        public int totalCharging { get; set; }
        /// <summary>
        /// Year, Month and Day come from UTC, but create_at uses local time. Near midnight the two
        /// can fall on different days.
        /// </summary>
        public ChargingServiceLog GetEntity() 
        {
            return new ChargingServiceLog
            {
                ServiceId = serviceId,
                Year = DateTime.UtcNow.Year,
                Month = DateTime.UtcNow.Month,
                Day = DateTime.UtcNow.Day,
                create_at = DateTime.Now,
                TotalCharging = totalCharging
            };
        }
    }
}
