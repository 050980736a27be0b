/*
 * Lists the services whose company is telecomCompany.MTN and shows one service's unsubscribe
 * details for a chosen day. Both actions first call ValidateToken, which passes the X-Access-Token
 * cookie to SecurityJwtHelper.IsValid. When that fails, the action redirects to Users/LogIn and
 * never touches the database or the service layer. Index queries DBcontext directly, while
 * UnsubDetails hands the work to ISubscriptionService.ServiceUnSubscribersInfoByDate.
 */
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.GenericRepository;
using CustomerSubscriptionDashBoard.Helpers;
using CustomerSubscriptionDashBoard.Models;
using CustomerSubscriptionDashBoard.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace CustomerSubscriptionDashBoard.Controllers
{
    public class MTNCancelController : Controller
    {
        private readonly DBcontext _context;
        private readonly ISubscriptionService service;
        private readonly IHttpContextAccessor httpContextAccessor;
        private readonly IGenericRepository<RenravelPushNotifyModel> Repo;
        private readonly IReportService reportService;
        private readonly SecurityJwtHelper SecurityJwt;

        public MTNCancelController(DBcontext context, ISubscriptionService Service, IHttpContextAccessor HttpContextAccessor, IReportService ReportService, IGenericRepository<RenravelPushNotifyModel> repo, SecurityJwtHelper securityJwt)
        {
            SecurityJwt = securityJwt;
            Repo = repo;
            service = Service;
            _context = context;
            httpContextAccessor = HttpContextAccessor;
            reportService = ReportService;
        }

        public async Task<IActionResult> Index(int pageNumber = 1)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
           
            // The null check on the entity set returns a Problem response instead of letting the
            // Where call fail on a missing Services set.
            return _context.Services != null ?
                        View( await _context.Services.Where(s=>s.company == telecomCompany.MTN).ToListAsync()) :
                        Problem("Entity set 'DBcontext.Services'  is null.");
        }

        [HttpGet]
        public async Task<IActionResult> UnsubDetails(Guid id , DateTime? date)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }

            // A missing date falls back to DateTime.Now, so a request carrying only an id shows
            // figures for the server's current local day.
            var data = await service.ServiceUnSubscribersInfoByDate(id, date??DateTime.Now);

            return data == null ?
                        Problem("Entity set 'DBcontext.Services'  is null.") :
                        View(data);
        }

        /// <summary>
        /// The cookie is read again on every call, so the controller keeps no login state of its
        /// own; a false result always sends the calling action to the login page.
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
