/*
 * Flattens a ServiceSubscriber entity into a view model in which the created and updated
 * timestamps become short date strings.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.Models
{
    public class serSubscriberModel
    {
        public string subscriberPhone { get; set; }
        public Service service { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public bool IsSubscribed { get; set; }

        /// <summary>
        /// Returns null for a null subscriber; otherwise it copies the service reference, the phone
        /// number and the subscribed flag.
        /// </summary>
        public static serSubscriberModel GetDTO(ServiceSubscriber serviceSubscriber)
        {
            if (serviceSubscriber != null)
            {
                // ToShortDateString drops the time of day and formats by the current thread
                // culture, so the same date can read differently on another culture.
                return new serSubscriberModel()
                {
                    service = serviceSubscriber.service,
                    created_at = serviceSubscriber.created_at.ToShortDateString(),
                    updated_at = serviceSubscriber.updated_at.ToShortDateString(),
                    IsSubscribed = serviceSubscriber.IsSubscribed,
                    subscriberPhone = serviceSubscriber.subscriberPhone
                };
            }
            return null;
        }
    }
}
