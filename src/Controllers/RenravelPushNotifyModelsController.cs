/*
 * Serves authenticated CRUD pages for RenravelPushNotifyModel records, plus an open JSON endpoint
 * that stores records built from a zalbelioNotifyDTO, and report actions that delegate daily
 * totals to IReportService. Each page action first calls ValidateToken, which reads a JWT cookie
 * and redirects to the Users login on failure, before touching data. Reads and writes go directly
 * through DBcontext, except Index, which pages through the generic repository. ReCaluclateYear
 * recomputes stored daily reports one day at a time, and TotalByDate shows those reports for a
 * chosen day.
 */
using CustomerSubscriptionDashBoard.DTOs;
using CustomerSubscriptionDashBoard.DTOs.LogDTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.GenericRepository;
using CustomerSubscriptionDashBoard.Helpers;
using CustomerSubscriptionDashBoard.Models;
using CustomerSubscriptionDashBoard.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.IdentityModel.Tokens.Jwt;

namespace CustomerSubscriptionDashBoard.Controllers
{
    public class RenravelPushNotifyModelsController : Controller
    {
        private readonly DBcontext _context;
        private readonly IHttpContextAccessor httpContextAccessor;
        private readonly IGenericRepository<RenravelPushNotifyModel> Repo;
        private readonly IReportService reportService;
        /// <summary>
        /// Checks the cookie token on every guarded action; no claims are read from it here.
        /// </summary>
        private readonly SecurityJwtHelper SecurityJwt;
        public RenravelPushNotifyModelsController(DBcontext context, IHttpContextAccessor HttpContextAccessor, IReportService ReportService, IGenericRepository<RenravelPushNotifyModel> repo, SecurityJwtHelper securityJwt)
        {
            SecurityJwt = securityJwt;
            Repo = repo;
            _context = context;
            httpContextAccessor = HttpContextAccessor;
            reportService = ReportService;
        }

        // GET: RenravelPushNotifyModels
        public async Task<IActionResult> Index(int pageNumber = 1)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }

            // The repository call supplies the current page; an empty result on a later page falls
            // back to page 1 below.
            var list = Repo.GetAll(null, null, null, 10, pageNumber);
            // For example, a request for page 7 after records were deleted yields an empty list,
            // so the action reruns as page 1. Page 1 is never retried, so the recursion stops
            // after at most one extra call.
            if (list.Value.Count() == 0 && pageNumber != 1)
            {
                return await Index(pageNumber = 1);
            }
            // NextPage and BackPage are plain offsets of the current number, so BackPage is 0 on
            // page 1 and NextPage is offered even when this page is the last.
            return View(new PagedDTO<RenravelPushNotifyModel>()
            {
                entities = list.Value.ToList(),
                NextPage = pageNumber + 1,
                BackPage = pageNumber - 1,
                SearchResultCount = list.Value.Count()
            });
        }

        // GET: RenravelPushNotifyModels/Details/5
        public async Task<IActionResult> Details(int? id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (id == null || _context.RenravelPushNotifyModels == null)
            {
                return NotFound();
            }

            var renravelPushNotifyModel = await _context.RenravelPushNotifyModels
                .FirstOrDefaultAsync(m => m.Id == id);
            if (renravelPushNotifyModel == null)
            {
                return NotFound();
            }

            return View(renravelPushNotifyModel);
        }

        // GET: RenravelPushNotifyModels/Create
        public IActionResult Create()
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            return View();
        }

        // POST: RenravelPushNotifyModels/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(zalbelioNotifyDTO request)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            // The DTO builds the entity itself, so which columns are filled depends on getModel,
            // not on form binding.
            RenravelPushNotifyModel renravelPushNotifyModel = request.getModel();
            _context.Add(renravelPushNotifyModel);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        // GET: RenravelPushNotifyModels/Edit/5
        public async Task<IActionResult> Edit(int? id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (id == null || _context.RenravelPushNotifyModels == null)
            {
                return NotFound();
            }

            // FindAsync looks up the primary key and can return an already tracked instance
            // without a query, unlike the FirstOrDefaultAsync used by Details and Delete.
            var renravelPushNotifyModel = await _context.RenravelPushNotifyModels.FindAsync(id);
            if (renravelPushNotifyModel == null)
            {
                return NotFound();
            }
            return View(renravelPushNotifyModel);
        }

        // POST: RenravelPushNotifyModels/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("Id,msisdn,service_code,status,sub_date,expire_date,retry_date,createDate,ServiceId,amount,previous_subscribed,unsubscription,Day,Month,Year")] RenravelPushNotifyModel renravelPushNotifyModel)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            // Rejects a post whose form Id disagrees with the route id, so the route cannot point
            // at one row while another is overwritten.
            if (id != renravelPushNotifyModel.Id)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update marks every property as modified, so the whole row is written from
                    // the posted values.
                    _context.Update(renravelPushNotifyModel);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency failure is reported as NotFound only when the row has since
                    // disappeared; otherwise the exception propagates unchanged.
                    if (!RenravelPushNotifyModelExists(renravelPushNotifyModel.Id))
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
            return View(renravelPushNotifyModel);
        }

        // GET: RenravelPushNotifyModels/Delete/5
        public async Task<IActionResult> Delete(int? id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (id == null || _context.RenravelPushNotifyModels == null)
            {
                return NotFound();
            }

            var renravelPushNotifyModel = await _context.RenravelPushNotifyModels
                .FirstOrDefaultAsync(m => m.Id == id);
            if (renravelPushNotifyModel == null)
            {
                return NotFound();
            }

            return View(renravelPushNotifyModel);
        }

        // POST: RenravelPushNotifyModels/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (_context.RenravelPushNotifyModels == null)
            {
                return Problem("Entity set 'DBcontext.RenravelPushNotifyModels'  is null.");
            }
            var renravelPushNotifyModel = await _context.RenravelPushNotifyModels.FindAsync(id);
            // An id with no matching row is not an error: SaveChangesAsync then has nothing to
            // write and the user is still sent to Index.
            if (renravelPushNotifyModel != null)
            {
                _context.RenravelPushNotifyModels.Remove(renravelPushNotifyModel);
            }

            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        private bool RenravelPushNotifyModelExists(int id)
        {
            // Returns false when the entity set is null, because the null-conditional yields null
            // and GetValueOrDefault turns that into false.
            return (_context.RenravelPushNotifyModels?.Any(e => e.Id == id)).GetValueOrDefault();
        }

        [HttpPost]
        public async Task<IActionResult> CreatefromAPI([FromBody] zalbelioNotifyDTO request)
        {
            // Unlike the form Create, this JSON endpoint checks no token and returns the saved
            // entity, including any key the database generated.
            RenravelPushNotifyModel renravelPushNotifyModel = request.getModel();
            _context.Add(renravelPushNotifyModel);
            await _context.SaveChangesAsync();
            return Ok(renravelPushNotifyModel);
        }


        [HttpGet]
        public async Task<IActionResult> ReCaluclateYear(int month)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            // month must be 1 to 12, otherwise the DateTime constructor throws
            // ArgumentOutOfRangeException; the year is always the current one.
            DateTime today = DateTime.Now;
            var checkDate = new DateTime(today.Year, month, 1);
            var endMonth = checkDate.AddMonths(1);
            // For example, with month 3 on 10 March at 14:00, CalculateReport runs for 1 through
            // 10 March, since 10 March 00:00 is still earlier than now; a future month runs no
            // days. Days are processed one after another, never in parallel.
            while (checkDate < endMonth && checkDate < today)
            {
                await reportService.CalculateReport(checkDate);
                checkDate = checkDate.AddDays(1);
            }

            return Ok("Done");
        }


        public async Task<IActionResult> TotalByDate(DateTime? date)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            var day = DateTime.Now;

            if (date != null)
            {
                day = (DateTime)date;
            }
            // A null result from the report service means the totals are not ready yet, so a text
            // message is returned instead of the view.
            var totals = await reportService.GetReports(day);
            if (totals == null)
            {
                return Ok("Calcutaing, please try again later");
            }
            NotifyTotalModel model = new NotifyTotalModel()
            {
                totals = totals.OrderByDescending(r => r.totalPriceDay).ToList(),
                date = day,
                updateDateTime = totals.Any() ? totals.FirstOrDefault().updateDate : null

            };
            return View(model);
        }

        public async Task GetReport()
        {
            DateTime now = DateTime.Now;
            // Loads every row whose status is "1" together with its Service, then groups in memory
            // by msisdn and keeps the first row's values of each group. totalDays is createDate
            // minus sub_date; a null sub_date makes Value throw InvalidOperationException.
            var result = _context.RenravelPushNotifyModels
    .Where(s => s.status == "1")
    .Include(c => c.Service)
    .ToList()
    .GroupBy(c => c.msisdn)
    .ToList()
    .Select(c => new
    {
        serviceName = c.Select(r => r.Service).First().Name,
        msisdn = c.Select(s => s.msisdn).First(),
        join_date = c.Select(s => s.sub_date).First(),
        create_date = c.Select(s => s.createDate.Date).First(),
        totalDays = (c.Select(s => s.createDate).First() - c.Select(s => s.sub_date).First()).Value.TotalDays
    })
    .ToList()
    .OrderByDescending(r => r.totalDays)
    .ToList();
        }


        private bool ValidateToken()
        {
            // A missing cookie yields a null token, which is passed straight to IsValid.
            string token = httpContextAccessor.HttpContext.Request.Cookies["X-Access-Token"];
            if (!SecurityJwt.IsValid(token))
            {
                return false;
            }
            return true;
        }

    }
}
