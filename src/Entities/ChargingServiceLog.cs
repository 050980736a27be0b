/*
 * Stored daily charging total for one service, with the day kept as Year, Month and Day integers
 * and create_at as the write time.
 */
namespace CustomerSubscriptionDashBoard.Entities
{
    public class ChargingServiceLog
    {
        public int Id {  get; set; }
        public Guid ServiceId { get; set; }
        public int Year {  get; set; }
        public int Month {  get; set; }
        public int Day  { get; set; }  
        public int TotalCharging {  get; set; }
        public DateTime create_at { get; set; }
        public Service Service { get; set; }
    }
}
