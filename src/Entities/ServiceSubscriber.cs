/*
 * Links a subscriber phone to a service, with created and updated times and whether the phone is
 * currently subscribed.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace CustomerSubscriptionDashBoard.Entities
{
    public class ServiceSubscriber
    {
        public int Id { get; set; }
        public string subscriberPhone { get; set; }
        public Subscriber subscriber { get; set; }

        public Guid ServiceId { get; set; }
        public Service service { get; set; }
        public DateTime created_at { get; set; }
        public bool IsSubscribed {  get; set; }
        public DateTime updated_at { get; set; }


    }
}
