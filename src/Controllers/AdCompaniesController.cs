/*
 * Serves the admin pages for ad companies and the endpoints that record ad clicks. Every admin
 * action first calls ValidateToken, which checks the "X-Access-Token" cookie through
 * SecurityJwtHelper, and sends the browser to the Users login page if that check fails. Company
 * create, listing, search and click handling go through IAdCompanyService. Details, edit and
 * delete work on the AdCompany table directly through DBcontext. Daily click totals are read and
 * rebuilt through IAdClickReportService. AdClick and ConfirmAdClick never call ValidateToken, so
 * they answer requests that carry no cookie.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs;
using CustomerSubscriptionDashBoard.Services;
using CustomerSubscriptionDashBoard.Models;
using CustomerSubscriptionDashBoard.Helpers;
using System.Web;

namespace CustomerSubscriptionDashBoard.Controllers;

public class AdCompaniesController : Controller
{
    private readonly DBcontext _context;
    private readonly IAdCompanyService _service;
    private readonly IAdClickReportService _reportService;
    private readonly IHttpContextAccessor httpContextAccessor;
    /// <summary>
    /// Read only by ValidateToken, which every guarded action calls before doing any other work.
    /// </summary>
    private readonly SecurityJwtHelper SecurityJwt;

    public AdCompaniesController(DBcontext context, IAdCompanyService service,IHttpContextAccessor HttpContextAccessor, IAdClickReportService reportService, SecurityJwtHelper securityJwt)
    {
        SecurityJwt = securityJwt;
        _context = context;
        _service = service;
        httpContextAccessor = HttpContextAccessor;
        _reportService = reportService;
    }

    /// <summary>
    /// Without a service chosen it returns the bare search form; with one it runs the search and
    /// returns the results to the same view.
    /// </summary>
    public async Task<IActionResult> SearchClickAd(SearchAdClickDTO request)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("Login", "Users");
        }

        // Both dropdowns are filled on every call, so the form can always be drawn, whether or not
        // a search runs.
        ViewData["adCompanies"] = new SelectList(_context.AdCompany, "Id", "Name");
        ViewData["services"] = new SelectList(_context.Services, "Id", "Name");

        // An unbound or missing serviceId arrives as Guid.Empty, which marks a first visit with
        // nothing to search yet.
        if (request.serviceId != Guid.Empty)
        {
            // The submitted filters go back into ViewData so the view can show them filled in next
            // to the results.
            ViewData["from"] = request.from;
            ViewData["to"] = request.to;
            ViewData["service"] = request.serviceId;
            // The company and phone filters are optional and are passed back only when the request
            // carries them.
            if (request.adCompanyId != null)
            {
                ViewData["adCompany"] = request.adCompanyId;
            }
            if (request.phoneNumber != null)
            {
                ViewData["phoneNumber"] = request.phoneNumber;
            }

            var result = await _service.Search(request);
            return View(result);
        }

        return View();

    }

    // GET: AdCompanies
    public async Task<IActionResult> Index()
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
 
        // GetAll on the service builds the list model; this action only checks the token and hands
        // the result to the view.
        return View(await _service.GetAll());
    }


    // GET: AdCompanies/Details/5
    public async Task<IActionResult> Details(Guid? id)
    {

        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        // A missing id answers 404, the same as an id that matches no row.
        if (id == null)
        {
            return NotFound();
        }

        var adCompany = await _context.AdCompany
            .FirstOrDefaultAsync(m => m.Id == id);
        if (adCompany == null)
        {
            return NotFound();
        }

        return View(adCompany);
    }

    // GET: AdCompanies/Create
    public IActionResult Create()
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        return View();
    }

    // POST: AdCompanies/Create
    // To protect from overposting attacks, enable the specific properties you want to bind to.
    // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Create(CreateAdCompanyDTO adCompany)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        // When validation fails the posted DTO goes back to the form so the user's input is kept.
        if (ModelState.IsValid)
        {
            await _service.CreateCompany(adCompany);
            return RedirectToAction(nameof(Index));
        }
        return View(adCompany);
    }

    // GET: AdCompanies/Edit/5
    public async Task<IActionResult> Edit(Guid? id)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        if (id == null)
        {
            return NotFound();
        }

        // FindAsync looks up the row by its primary key and returns null when no row matches.
        var adCompany = await _context.AdCompany.FindAsync(id);
        if (adCompany == null)
        {
            return NotFound();
        }
        return View(adCompany);
    }

    // POST: AdCompanies/Edit/5
    // To protect from overposting attacks, enable the specific properties you want to bind to.
    // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(Guid id, [Bind("Id,Name,Description,CallBackUrl,CreateDate,Params")] AdCompany adCompany)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        // The id in the route must equal the Id in the posted form; a mismatch answers 404 and
        // nothing is saved.
        if (id != adCompany.Id)
        {
            return NotFound();
        }

        if (ModelState.IsValid)
        {
            try
            {
                // Update marks every bound column as modified, so the row is saved exactly as the
                // form posted it, CreateDate and Params included.
                _context.Update(adCompany);
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure answers 404 if the row is gone; if the row still exists
                // the exception is thrown again.
                if (!AdCompanyExists(adCompany.Id))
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
        return View(adCompany);
    }

    // GET: AdCompanies/Delete/5
    public async Task<IActionResult> Delete(Guid? id)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        if (id == null)
        {
            return NotFound();
        }

        var adCompany = await _context.AdCompany
            .FirstOrDefaultAsync(m => m.Id == id);
        if (adCompany == null)
        {
            return NotFound();
        }

        return View(adCompany);
    }

    // POST: AdCompanies/Delete/5
    [HttpPost, ActionName("Delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteConfirmed(Guid id)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        var adCompany = await _context.AdCompany.FindAsync(id);
        // An id with no row leaves nothing to remove, so SaveChangesAsync has no changes to write
        // and the user is still sent to Index.
        if (adCompany != null)
        {
            _context.AdCompany.Remove(adCompany);
        }

        await _context.SaveChangesAsync();
        return RedirectToAction(nameof(Index));
    }

    /// <summary>
    /// Runs a synchronous existence query; it is used only after a failed save in Edit.
    /// </summary>
    private bool AdCompanyExists(Guid id)
    {
        return _context.AdCompany.Any(e => e.Id == id);
    }

    /// <summary>
    /// Records one click from query-string values. A serviceId that is absent stays null, and an
    /// absent url is stored as an empty string.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult> AdClick(string clickId , string adCompanyId , string phoneNumber , string? serviceId , string? url)
    {
        // Guid.Parse throws on a malformed adCompanyId or serviceId, so the click is stored only
        // when both values parse.
        await _service.CreateCompanyClick(new CreateCompanyClickDTO
        {
            clickId = clickId, phoneNumber = phoneNumber,
            serviceId = (serviceId == null) ? null : Guid.Parse(serviceId),
            url = url??"" ,
            adCompanyId = Guid.Parse(adCompanyId)
        });
        return Ok();
    }


    [HttpGet]
    public async Task<ActionResult<List<TotalAdClickDTO>>> TotalAdClick(DateTime? date)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }

        // With no date given, the report covers the server's current local day.
        DateTime day = DateTime.Now;
        if (date != null)
        {
            day = (DateTime) date;
        }

        var result = await _reportService.GetReports(day);
        // updateDateTime comes from the first report row's updateDate and stays null when the
        // report has no rows.
        AdClickTotalModel model = new AdClickTotalModel
        {
            totals = result,
            date = day,
            updateDateTime = result.Any() ? result.FirstOrDefault().updateDate.Value : null
        };
        return View(model);

    }


    /// <summary>
    /// Rebuilds the stored report for the given day through CalculateReport and answers with plain
    /// "Done" text rather than a view.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> ReCaluclateDay(DateTime date)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        await _reportService.CalculateReport(date);
        return Ok("Done");
    }

    /// <summary>
    /// Takes a JSON body and passes it straight to ConfirmAdClick on the service; it always answers
    /// 200 with an empty body.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult> ConfirmAdClick([FromBody] RequestConfirmAdClickDTO request)
    {
        await _service.ConfirmAdClick(request);
        return Ok();

    }

    /// <summary>
    /// Returns IsValid's verdict on the raw cookie value; an absent cookie passes null to IsValid.
    /// </summary>
    private bool ValidateToken()
    {
        var token = httpContextAccessor.HttpContext.Request.Cookies["X-Access-Token"];
        if (!SecurityJwt.IsValid(token))
        {
            return false;
        }

        return true;
    }


}
