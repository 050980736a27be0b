/*
 * Manages subscriber records, keyed by phone number, for logged-in users. Each action first calls
 * ValidateToken, which checks the X-Access-Token cookie with SecurityJwtHelper and redirects to
 * Users/LogIn when the check fails. The paged list comes from the generic repository ten rows at a
 * time, and details come from ServiceSubscriberServices. Create, edit and delete work directly on
 * DBcontext.Subscribers.
 */
using CustomerSubscriptionDashBoard.DTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.GenericRepository;
using CustomerSubscriptionDashBoard.Helpers;
using CustomerSubscriptionDashBoard.Services;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace CustomerSubscriptionDashBoard.Controllers
{
    public class SubscribersController : Controller
    {
        private readonly DBcontext _context;
        private readonly ServiceSubscriberServices _Service;
        private readonly IGenericRepository<Subscriber> Repo;
        private readonly IHttpContextAccessor httpContextAccessor;
        private readonly SecurityJwtHelper SecurityJwt;

        public SubscribersController(DBcontext context, ServiceSubscriberServices service , IGenericRepository<Subscriber> repo, IHttpContextAccessor HttpContextAccessor, SecurityJwtHelper securityJwt)
        {
            httpContextAccessor = HttpContextAccessor;
            SecurityJwt = securityJwt;
            _Service = service;
            _context = context;
            Repo = repo;
        }

        public async Task<IActionResult> Index(int pageNumber = 1)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }

            var data =  Repo.GetAll(pageSize: 10, pageNumber: pageNumber).Value;
            // Paging past the end restarts at page 1 through a recursive call. The pageNumber != 1
            // guard stops that recursion when the table is empty, and page 1 is then shown with no
            // rows.
            if (data.Count() == 0 && pageNumber != 1)
            {
                pageNumber = 1;
                return await Index(pageNumber: pageNumber);
            }
            // SearchResultCount is the number of rows on this page, not the total number of
            // subscribers. Page 1 gives BackPage 0 and NextPage 2.
            var model = new PagedDTO<Subscriber>()
            {
                entities = data.ToList(),
                NextPage = pageNumber + 1,
                BackPage = pageNumber - 1,
                SearchResultCount = data.Count(),
            };

            return View(model);
        }

        public async Task<IActionResult> Details(string id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (id == null || _context.Subscribers == null)
            {
                return NotFound();
            }

           // GetSubscriberDetails is called without awaiting, and a null result becomes NotFound.
           var subscriber =  _Service.GetSubscriberDetails(id); 
            if (subscriber == null)
            {
                return NotFound();
            }

            return View(subscriber);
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
        public async Task<IActionResult> Create([Bind("phone,create_at")] Subscriber subscriber)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
        
            if (ModelState.IsValid)
            {
                _context.Add(subscriber);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            return View(subscriber);
        }

        public async Task<IActionResult> Edit(string id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }

            if (id == null || _context.Subscribers == null)
            {
                return NotFound();
            }

            var Subscriber = await _context.Subscribers.FindAsync(id);
            if (Subscriber == null)
            {
                return NotFound();
            }
        

            return View(Subscriber);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(string id, [Bind("phone,create_at")] Subscriber subscriber)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
        
            // The posted phone must equal the route id. Changing a phone number through this form
            // therefore returns NotFound instead of editing the record.
            if (id != subscriber.phone)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    _context.Update(subscriber);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // If the row no longer exists, the concurrency failure becomes NotFound;
                    // otherwise the exception is rethrown.
                    if (!SubscriberExists(subscriber.phone))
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
         
            return View(subscriber);
        }


        public async Task<IActionResult> Delete(string id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (id == null || _context.Subscribers == null)
            {
                return NotFound();
            }

            // Looks the subscriber up by phone, the same value that DeleteConfirmed passes to
            // FindAsync.
            var Subscriber = await _context.Subscribers
                .FirstOrDefaultAsync(m => m.phone == id);
            if (Subscriber == null)
            {
                return NotFound();
            }

            return View(Subscriber);
        }

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(string id)
        {
            if (!ValidateToken())
            {
                return RedirectToAction("LogIn", "Users");
            }
            if (_context.Subscribers == null)
            {
                return Problem("Entity set 'DBcontext.Subscribers'  is null.");
            }
            var Subscriber = await _context.Subscribers.FindAsync(id);
            // A subscriber that has already been removed is skipped without error, and the
            // redirect to Index still happens.
            if (Subscriber != null)
            {
                _context.Subscribers.Remove(Subscriber);
            }
            
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        private bool SubscriberExists(string id)
        {
          // Returns false instead of throwing when the entity set is null.
          return (_context.Subscribers?.Any(e => e.phone == id)).GetValueOrDefault();
        }

        /// <summary>
        /// Returns the SecurityJwtHelper verdict on the cookie directly, and callers redirect to
        /// the login page on false.
        /// </summary>
        private bool ValidateToken()
        {
            string token = httpContextAccessor.HttpContext.Request.Cookies["X-Access-Token"];

            return SecurityJwt.IsValid(token);
        }
    }
}
