/*
 * One subscription period for a ServiceSubscriber. end, days and amount stay null until known.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace CustomerSubscriptionDashBoard.Entities
{
    public class Subscription
    {
        public int Id { get; set; }
        public ServiceSubscriber serviceSubscriber { get; set; }
        public DateTime start { get; set; }
        public DateTime? end { get; set; }
        public double? days { get; set; }
        public decimal? amount {  get; set; }
    }
}
