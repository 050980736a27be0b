/*
 * Bundles one service's charging log entries for a date, together with an integer startFrom value.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.Models
{
    public class ServiceChargingModel
    {
        public List<ChargingServiceLog> chargingServiceLogs { get; set; }
        public DateTime date { get; set; }
        public int startFrom { get; set; }
        public Service service { get; set; }
    }
}
