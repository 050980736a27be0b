/*
 * Shows subscriber figures per service. Index takes summary models from
 * ServiceSubscriberServices.GetAllasModel, and SubscribersList pages through one service's
 * subscribers through ISubscriptionService. Both actions first call ValidateToken, which checks
 * the X-Access-Token cookie with SecurityJwtHelper and redirects to Users/LogIn when the check
 * fails.
 */
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.Helpers;
using CustomerSubscriptionDashBoard.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace CustomerSubscriptionDashBoard.Controllers
{
    public class SerSubscriberController : Controller
    {
        private readonly IHttpContextAccessor httpContextAccessor;
        private readonly ISubscriptionService service;
        private readonly ServiceSubscriberServices serSubService;
        private readonly SecurityJwtHelper SecurityJwt;

        public SerSubscriberController(IHttpContextAccessor HttpContextAccessor , ISubscriptionService subscriptionService, ServiceSubscriberServices _serSubService, SecurityJwtHelper securityJwt)
        {
            SecurityJwt = securityJwt;
            service = subscriptionService;
            serSubService = _serSubService;
            httpContextAccessor = HttpContextAccessor;
        }

        public async Task<IActionResult> Index()
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            var data = await serSubService.GetAllasModel();
            return data == null ?
                        Problem("Entity set 'DBcontext.Services'  is null.") :
                        View(data);
        }

        public async Task<IActionResult> SubscribersList(Guid id, int pageNumber = 1)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            var data = await service.SubscribersList(id, pageNumber);
            // The Back and Next links are derived from the requested page number. Page 3 gives
            // BackPage 2 and NextPage 4, and page 1 gives BackPage 0.
            data.NextPage = pageNumber + 1;
            data.BackPage = pageNumber - 1;
          

            return data == null ?
                        Problem("Entity set 'DBcontext.Services'  is null.") :
                        View(data);
        }
        /// <summary>
        /// Returns true only when SecurityJwtHelper accepts the cookie value read from the current
        /// request.
        /// </summary>
        private bool ValidateToken()
        {
            string token = httpContextAccessor.HttpContext.Request.Cookies["X-Access-Token"];

            if (!SecurityJwt.IsValid(token))
            {

                return false;
            }


            return true;
        }
    }
}
