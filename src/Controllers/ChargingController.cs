/*
 * Shows charging totals from the chargingServiceLogs table to users who hold a valid
 * "X-Access-Token" cookie. Index groups every log by service and sums TotalCharging for the chosen
 * day, its month and its year. ServiceCharging lists one service's raw log rows over a window of
 * days that ends with the chosen day. Both actions default to the server's current local time when
 * no date is given.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CustomerSubscriptionDashBoard.DTOs.ChargingDTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.Helpers;
using CustomerSubscriptionDashBoard.Models;
using CustomerSubscriptionDashBoard.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace CustomerSubscriptionDashBoard.Controllers;

public class ChargingController : Controller
{

    private readonly DBcontext _context;
    private readonly IHttpContextAccessor httpContextAccessor;
    private readonly SecurityJwtHelper SecurityJwt;


    public ChargingController(DBcontext context, IHttpContextAccessor HttpContextAccessor, SecurityJwtHelper securityJwt)
    {
        SecurityJwt = securityJwt;
        _context = context;
        httpContextAccessor = HttpContextAccessor;
    }


    /// <summary>
    /// Builds one summary row per service for the chosen day; the time of day in the date is
    /// ignored.
    /// </summary>
    public async Task<IActionResult> Index(DateTime? date)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }

        DateTime today = DateTime.Now;
        if (date != null)
        {
            today = (DateTime)date;
        }

        // Each total filters on the stored Day, Month and Year columns, so one log row from the
        // chosen day adds to all three totals. Rows are ordered by todayCharging from lowest to
        // highest.
        var result = _context.chargingServiceLogs
            .Include(c => c.Service)
            .GroupBy(c => c.ServiceId)
            .Select(g => new ChargingDTO()
            {
                service = g.First().Service,
                date = today,
                todayCharging = g.Where(c => c.Day == today.Day && c.Month == today.Month && c.Year == today.Year).Sum(c => c.TotalCharging),
                monthCharging = g.Where(c => c.Month == today.Month && c.Year == today.Year).Sum(c => c.TotalCharging),
                yearCharging = g.Where(c => c.Year == today.Year).Sum(c => c.TotalCharging)
            })
            .OrderBy(r => r.todayCharging)
            .ToList();

        ListServiceChargingModel model = new ListServiceChargingModel
        {
            date = today,
            ServiceChargingDTOs = result
        };

        return View(model);
    }

    /// <summary>
    /// startFrom sets how many days back the window reaches and defaults to five.
    /// </summary>
    public async Task<IActionResult> ServiceCharging(Guid serviceId, DateTime? date, int startFrom = 5)
    {
        if (!ValidateToken())
        {
            return RedirectToAction("LogIn", "Users");
        }
        DateTime today = DateTime.Now;
        if (date != null)
        {
            today = (DateTime)date;
        }

        // from keeps the time of day from today, while the end bound is the midnight that follows
        // today's date. With startFrom 5 and a date given at midnight, the window covers the five
        // whole days before that date plus the date itself.
        DateTime from = today.AddDays(-startFrom);
        var chargingServiceLogs = _context.chargingServiceLogs.Where(c => c.ServiceId == serviceId && c.create_at >= from && c.create_at < today.Date.AddDays(1)).OrderBy(c => c.create_at).ToList();

        // service is null when serviceId matches no row, and the log list is then empty as well.
        ServiceChargingModel model = new ServiceChargingModel()
        {
            chargingServiceLogs = chargingServiceLogs,
            service = _context.Services.Where(s => s.Id == serviceId).FirstOrDefault(),
            startFrom = startFrom,
            date = today.Date
        };
        return View(model);
    }


    /// <summary>
    /// Same cookie check as the other controllers: the raw "X-Access-Token" value is passed to
    /// SecurityJwtHelper.IsValid.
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
