/*
 * Incoming subscription notification whose fields are all strings and flags. getModel parses them
 * into a RenravelPushNotifyModel stamped with the local receive time, and serviceId links it to a
 * known service.
 */
using CustomerSubscriptionDashBoard.Models;
using System.Globalization;

namespace CustomerSubscriptionDashBoard.DTOs
{
    public class zalbelioNotifyDTO
    {
        public string msisdn { get; set; } = "";

        public string service_code { get; set; } = "";

        public string status { get; set; } = "";

        /// <summary>
        /// Must match the exact pattern used in getModel. The empty default cannot be parsed.
        /// </summary>
        public string sub_date { get; set; } = "";

        public string expire_date { get; set; } = "";

        public string retry_date { get; set; } = "";

        public string amount { get; set; } = "";

        public bool previous_subscribed { get; set; } 

        public bool unsubscription { get; set; } 

        public Guid serviceId { get; set; }

        /// <summary>
        /// sub_date is parsed with ParseExact under the invariant culture and throws
        /// FormatException if it differs from the pattern. An empty amount becomes 0. Any other
        /// amount goes through Convert.ToDecimal under the current culture and throws on
        /// non-numeric text. expire_date and retry_date stay strings.
        /// </summary>
        public RenravelPushNotifyModel getModel() 
        {
            return new RenravelPushNotifyModel
            {
                msisdn = msisdn,
                service_code = service_code,
                status = status,
                sub_date = DateTime.ParseExact(sub_date, "yyyy-MM-dd HH:mm.ss.f", CultureInfo.InvariantCulture),
                expire_date = expire_date,
                retry_date = retry_date,
                ServiceId = serviceId,
                previous_subscribed =previous_subscribed,    
                unsubscription = unsubscription,
                amount = amount == "" ? 0 : Convert.ToDecimal(amount),
                Day = DateTime.Now.Day,
                Month = DateTime.Now.Month,
                Year = DateTime.Now.Year,
                createDate = DateTime.Now,
            };
        }


    }
}
