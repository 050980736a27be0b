/*
 * Pairs the per-service subscription totals with the list of services for a single page view.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.Models
{
    public class ServicesListPageModel
    { 
        public List<ServicesSubscribeWithTotalsModel> servicesTotal {get;set;}
        public IEnumerable<Service> services { get; set; }
    }
}
