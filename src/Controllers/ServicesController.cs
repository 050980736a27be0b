/*
 * Administers service records and their subscriber statistics for logged-in users. The view
 * actions first call ValidateToken, which checks the X-Access-Token cookie and redirects to
 * Users/LogIn when the check fails. Create, Edit and Delete follow a GET-shows-form, POST-saves
 * pattern against DBcontext.Services. Totals, paged subscriber lists and per-day figures come from
 * ISubscriptionService. The selectDay pair sends a service id and a date from a form into the same
 * by-date query that APIBackToDay returns as JSON for the current time.
 */
using CustomerSubscriptionDashBoard.DTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.GenericRepository;
using CustomerSubscriptionDashBoard.Helpers;
using CustomerSubscriptionDashBoard.Models;
using CustomerSubscriptionDashBoard.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace CustomerSubscriptionDashBoard.Controllers
{
    public class ServicesController : Controller
    {
        private readonly DBcontext _context;
        private readonly ISubscriptionService service;
        private readonly IHttpContextAccessor httpContextAccessor;
        private readonly SecurityJwtHelper SecurityJwt;

        public ServicesController(DBcontext context, ISubscriptionService Service, IHttpContextAccessor HttpContextAccessor, SecurityJwtHelper securityJwt)
        {
            SecurityJwt = securityJwt;
            _context = context;
            service = Service;
            httpContextAccessor = HttpContextAccessor;
        }

        // GET: Services
        public async Task<IActionResult> Index()
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (_context.Services == null)
            {
                return Problem("Entity set 'DBcontext.Services'  is null.");
            }
            // The page model combines an aggregate from the service layer with every Services row,
            // with no filter by company.
            var data = new ServicesListPageModel();
            data.servicesTotal = await service.TotalServicesSubscribers();
            data.services = await _context.Services.ToListAsync();

            return View(data);
        }




        public async Task<IActionResult> SubscribersList(Guid id, int pageNumber = 1)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            var data = await service.SubscribersList(id, pageNumber);
            // If the requested page comes back empty, for example after paging past the end, the
            // list is fetched again from page 1. pageNumber is reset as well, so the links below
            // are recomputed from 1, giving BackPage 0 and NextPage 2.
            if (data.serviceSubscribers.Count() == 0)
            {
                pageNumber = 1;
                data = await service.SubscribersList(id, pageNumber);

            }

            data.NextPage = pageNumber + 1;
            data.BackPage = pageNumber - 1;
          
            return data == null ?
                        Problem("Entity set 'DBcontext.Services'  is null.") :
                        View(data);
        }

        [HttpGet]
        public async Task<ActionResult<ServicesSubscribeWithTotalsModel>> APIBackToDay(Guid id)
        {
            // DateTime.Now is the date passed, so the figures are for the server's current local
            // day.
            var data = await service.ServiceSubscribersInfoByDate(id, DateTime.Now);

            return Ok(data);
        }

        public async Task<IActionResult> Details(Guid? id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (id == null || _context.Services == null)
            {
                return NotFound();
            }

            var service = await _context.Services
                .FirstOrDefaultAsync(m => m.Id == id);
            if (service == null)
            {
                return NotFound();
            }

            return View(service);
        }

        public IActionResult Create()
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(Service service)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
         
            
            // Both timestamps are set before ModelState is checked, so a redisplayed invalid form
            // carries them too.
            service.CreatedDate = DateTime.Now;
            service.UpdatedDate = DateTime.Now;

            if (ModelState.IsValid)
            {
                // The id is always generated on the server, replacing any id posted with the form.
                service.Id = Guid.NewGuid();
                _context.Add(service);
                await _context.SaveChangesAsync();

                return RedirectToAction(nameof(Index));
            }
            return View(service);
        }

        public async Task<IActionResult> Edit(Guid? id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (id == null || _context.Services == null)
            {
                return NotFound();
            }

            var service = await _context.Services.FindAsync(id);
            if (service == null)
            {
                return NotFound();
            }
            return View(service);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(Guid id, [Bind("Id,Name,CreatedDate,UpdatedDate,dateLive,url,company,CheckUsersAPI")] Service service)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            // A route id that differs from the posted Id is answered with NotFound rather than
            // updating a different row.
            if (id != service.Id)
            {
                return NotFound();
            }
          
            if (ModelState.IsValid)
            {
                try
                {
                    service.UpdatedDate = DateTime.Now;
                    _context.Update(service);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency failure means the row changed or disappeared between loading
                    // and saving. A row that no longer exists becomes NotFound, and any other case
                    // is rethrown.
                    if (!ServiceExists(service.Id))
                    {
                        return NotFound();
                    }
                    else
                    {
                        throw;
                    }
                }
                return RedirectToAction(nameof(Index));
            }
            return View(service);
        }

        public async Task<IActionResult> selectDay()
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
        
            var services = await _context.Services.ToListAsync();
            return View(new selectDay() { services = services});
        }

        public async Task<IActionResult> selectDayResult(selectDay request)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }

            // Guid.Parse throws a FormatException when the posted Id is empty or not a GUID, so
            // the form must submit one of the ids that selectDay listed.
            var data = await service.ServiceSubscribersInfoByDate(Guid.Parse(request.Id),request.date);

            // Renders the shared ServiceSubscribersInfoByDate view instead of a view named after
            // this action.
            return View("ServiceSubscribersInfoByDate", data);
        }

        public async Task<IActionResult> Delete(Guid? id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (id == null || _context.Services == null)
            {
                return NotFound();
            }

            var service = await _context.Services
                .FirstOrDefaultAsync(m => m.Id == id);
            if (service == null)
            {
                return NotFound();
            }

            return View(service);
        }

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(Guid id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (_context.Services == null)
            {
                return Problem("Entity set 'DBcontext.Services'  is null.");
            }
            var service = await _context.Services.FindAsync(id);
            // A missing id is not treated as an error: SaveChangesAsync runs with nothing to
            // remove, and the user is still sent back to Index.
            if (service != null)
            {
                _context.Services.Remove(service);
            }

            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        private bool ServiceExists(Guid id)
        {
            // The null-conditional operator turns a missing entity set into false instead of
            // throwing.
            return (_context.Services?.Any(e => e.Id == id)).GetValueOrDefault();
        }


        /// <summary>
        /// The cookie value goes to SecurityJwtHelper.IsValid, and its answer is returned unchanged
        /// to the calling action.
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
