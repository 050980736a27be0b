/*
 * One timestamped status change for a ServiceSubscriber, referenced by its integer id.
 */
namespace CustomerSubscriptionDashBoard.Entities
{
    public class ServiceSubscriberLog
    {
        public int Id { get; set; }
        public int ServiceSubscriberId { get; set; }
        public DateTime date { get; set; }
        public bool Status { get; set; }

        public ServiceSubscriber ServiceSubscriber { get; set; }
    }
}
