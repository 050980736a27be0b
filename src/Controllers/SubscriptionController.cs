/*
 * Exposes the total charging days computed by ISubscriptionService as a GET endpoint that returns
 * the number inside an OK response.
 */
using CustomerSubscriptionDashBoard.Services;
using Microsoft.AspNetCore.Mvc;

namespace CustomerSubscriptionDashBoard.Controllers
{
    public class SubscriptionController : Controller
    {
        private readonly ISubscriptionService service;

        public SubscriptionController(ISubscriptionService Service)
        {
            service = Service;
        }
        [HttpGet]
        public async Task<ActionResult<double>> TotalChargingDays()
        {
            return Ok(service.TotalChargingDays().Result);
        }
      
    }


}
