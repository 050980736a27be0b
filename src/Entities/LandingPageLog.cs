/*
 * A timestamped true/false status entry recorded against one landing page.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace CustomerSubscriptionDashBoard.Entities
{
    public class LandingPageLog
    {
        public int Id { get; set; }
        public int LandingPageId { get; set; }
        public bool Status { get; set; }
        public DateTime DateTime { get; set; }
        public LandingPage LandingPage { get; set; }
    }
}
