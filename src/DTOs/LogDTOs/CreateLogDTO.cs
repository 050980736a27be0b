/*
 * Input for a subscribe or unsubscribe event. It builds a new ServiceSubscriber row and a
 * ServiceSubscriberLog entry that records the status.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.DTOs.LogDTOs
{
    public class CreateLogDTO
    {
        public string subscriberPhone {  get; set; }
        public Guid serviceId { get; set; } 
        public bool status { get; set; }

        /// <summary>
        /// Takes the integer id of an existing ServiceSubscriber. Only status and the local time
        /// are used, and subscriberPhone and serviceId play no part here.
        /// </summary>
        public ServiceSubscriberLog GetEntity(int serviceSubscriber)
        {
            return new ServiceSubscriberLog
            {
                ServiceSubscriberId = serviceSubscriber,
                date = DateTime.Now,
                Status = status,
            };
        }

        /// <summary>
        /// Sets created_at and updated_at to the same caller-supplied moment. status becomes
        /// IsSubscribed, so a false status creates the row as not subscribed.
        /// </summary>
        public ServiceSubscriber GetServiceSubscriber(DateTime now) 
        {
            return new ServiceSubscriber
            {
                subscriberPhone = subscriberPhone,
                ServiceId = serviceId,
                created_at = now,
                updated_at = now,
                IsSubscribed = status,
            };
        }

    }
}
