/*
 * Stored landing page URL for a service, with an active flag and the time it was last updated.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace CustomerSubscriptionDashBoard.Entities
{
    public class LandingPage
    {
        public int Id { get; set; }
        public Guid ServiceId { get; set; }
        public string URL { get; set; }
        public DateTime LastUpdate { get; set; }
        public bool IsActive {  get; set; }
        public Service? Service { get; set; }

    }
}
