/*
 * Describes one push-notification record for a subscriber number and service code, with its
 * status, its dates and an optional amount. Expiry and retry dates are kept as strings, while the
 * subscription and creation times are DateTime values.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.Models
{
    public class RenravelPushNotifyModel
    {
        public int Id { get; set; }
        public string msisdn { get; set; }
        public string service_code { get; set; }
        public string status { get; set; }
        public DateTime? sub_date { get; set; }
        public string expire_date { get; set; }
        public string retry_date { get; set; }
        public bool? previous_subscribed { get; set; }
        public bool? unsubscription { get; set; }
        public decimal? amount { get; set; }
        public DateTime createDate { get; set; }
        public Guid ServiceId { get; set; }
        public Service? Service { get; set; }
        /// <summary>
        /// Day, Month and Year are separate integers that nothing here derives from the dates.
        /// </summary>
        public int Day { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
    }
}
