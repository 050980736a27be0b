/*
 * Lets users with a valid "X-Access-Token" cookie list, view, create, edit and delete landing
 * pages, each linked to a service. Every action calls ValidateToken first and redirects to the
 * Users login page when it fails. All reads and writes go straight to the LandingPage table
 * through DBcontext. On create, the server sets LastUpdate and IsActive itself; on edit, both come
 * from the posted form.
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
using CustomerSubscriptionDashBoard.Helpers;

namespace CustomerSubscriptionDashBoard.Controllers;

public class LandingPagesController : Controller
{
    private readonly DBcontext _context;
    private readonly IHttpContextAccessor httpContextAccessor;
    private readonly SecurityJwtHelper SecurityJwt;


    public LandingPagesController(DBcontext context,IHttpContextAccessor HttpContextAccessor, SecurityJwtHelper securityJwt)
    {
        SecurityJwt = securityJwt;
        _context = context;       
        httpContextAccessor = HttpContextAccessor;
    }

    // GET: LandingPages
    public async Task<IActionResult> Index()
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        // Include loads each page's Service in the same query so the list can show service data
        // without extra queries.
        var dBcontext = _context.LandingPage.Include(l => l.Service);
        return View(await dBcontext.ToListAsync());
    }

    // GET: LandingPages/Details/5
    public async Task<IActionResult> Details(int? id)
    {

        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }

        if (id == null)
        {
            return NotFound();
        }

        // Service is not included here, so the view gets the page without its related service
        // loaded.
        var landingPage = await _context.LandingPage
            .FirstOrDefaultAsync(m => m.Id == id);
        if (landingPage == null)
        {
            return NotFound();
        }

        return View(landingPage);
    }

    // GET: LandingPages/Create
    public IActionResult Create()
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        // The dropdown is built for the GET, and the failing POST rebuilds it, because ViewData
        // does not carry over between requests.
        ViewData["services"] = new SelectList(_context.Services, "Id", "Name");
        return View();
    }

    // POST: LandingPages/Create
    // To protect from overposting attacks, enable the specific properties you want to bind to.
    // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Create([Bind("ServiceId,URL")] LandingPage landingPage)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        if (ModelState.IsValid)
        {
            // Bind accepts only ServiceId and URL from the form, so the timestamp is set here in
            // UTC and every new page starts active.
            landingPage.LastUpdate = DateTime.UtcNow;
            landingPage.IsActive = true;
            _context.Add(landingPage);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }
        // Validation failed, so the dropdown is rebuilt before the form is shown again with the
        // posted values.
        ViewData["services"] = new SelectList(_context.Services, "Id", "Name");
        return View(landingPage);
    }

    // GET: LandingPages/Edit/5
    public async Task<IActionResult> Edit(int? id)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }

        if (id == null)
        {
            return NotFound();
        }

        // FindAsync looks up the row by its integer key and returns null when no row matches,
        // which becomes a 404.
        var landingPage = await _context.LandingPage.FindAsync(id);
        if (landingPage == null)
        {
            return NotFound();
        }
        return View(landingPage);
    }

    // POST: LandingPages/Edit/5
    // To protect from overposting attacks, enable the specific properties you want to bind to.
    // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(int id, [Bind("Id,ServiceId,URL,LastUpdate,IsActive")] LandingPage landingPage)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        // The route id must match the posted Id; otherwise the action answers 404 and nothing is
        // saved.
        if (id != landingPage.Id)
        {
            return NotFound();
        }

        if (ModelState.IsValid)
        {
            try
            {
                // All bound columns are written as posted, including LastUpdate and IsActive,
                // which are not recomputed here.
                _context.Update(landingPage);
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // After a concurrency failure, a row that no longer exists answers 404, and any
                // other case throws the exception again.
                if (!LandingPageExists(landingPage.Id))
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
        return View(landingPage);
    }

    // GET: LandingPages/Delete/5
    public async Task<IActionResult> Delete(int? id)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        if (id == null)
        {
            return NotFound();
        }

        var landingPage = await _context.LandingPage
            .FirstOrDefaultAsync(m => m.Id == id);
        if (landingPage == null)
        {
            return NotFound();
        }

        return View(landingPage);
    }

    // POST: LandingPages/Delete/5
    [HttpPost, ActionName("Delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteConfirmed(int id)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        var landingPage = await _context.LandingPage.FindAsync(id);
        // An unknown id removes nothing, and the user is still redirected to Index.
        if (landingPage != null)
        {
            _context.LandingPage.Remove(landingPage);
        }

        await _context.SaveChangesAsync();
        return RedirectToAction(nameof(Index));
    }

    /// <summary>
    /// Runs a synchronous existence query, used only by the concurrency handler in Edit.
    /// </summary>
    private bool LandingPageExists(int id)
    {
        return _context.LandingPage.Any(e => e.Id == id);
    }


    /// <summary>
    /// Passes the raw cookie value to IsValid and returns its result; an absent cookie gives a null
    /// token.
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
