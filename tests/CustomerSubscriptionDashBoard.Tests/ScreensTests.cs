/*
 * Integration tests for the logged-in screens: services, subscribers, charging, the per-service
 * subscriber lists and the MTN cancellation pages. Each is checked on rows the test stored through
 * the app or directly in the database. The last two tests check that screens without a valid login
 * show the login form and that forms posted anonymously change nothing.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using CustomerSubscriptionDashBoard.Entities;
using Microsoft.EntityFrameworkCore;

namespace CustomerSubscriptionDashBoard.Tests;

/// <summary>
/// The services, subscribers and charging screens, opened after logging in on rows the test stored.
/// </summary>
[Collection("app")]
public class ScreensTests(AppFixture app)
{
    [Fact]
    public async Task Services_create_edit_delete_and_index_totals()
    {
        var client = await app.LoggedInClient();
        var name = "svc-" + Guid.NewGuid().ToString("N")[..8];
        // Form fields for a valid service; company 1 shows as Zain in the Index row.
        var fields = new Dictionary<string, string>
        {
            ["Name"] = name, ["dateLive"] = "2026-01-01T00:00", ["url"] = "http://127.0.0.1/", ["company"] = "1", ["CheckUsersAPI"] = "none"
        };

        // An empty Name re-renders the form with the required message.
        var empty = await AppFixture.PostForm(client, "/Services/Create", new(fields) { ["Name"] = "" });
        Assert.Contains("The Name field is required.", await empty.Content.ReadAsStringAsync());
        await AppFixture.PostForm(client, "/Services/Create", new(fields));
        var service = app.Db(db => db.Services.Single(s => s.Name == name));
        await app.Subscribe(AppFixture.NewPhone(), service.Id, true);
        await app.Subscribe(AppFixture.NewPhone(), service.Id, true);

        // The Index row for the new service reflects the two subscriptions just made, followed by
        // its link cells.
        Assert.Equal($"{name}|Zain|2|2|2|0|0|Subscribers|Details|Edit|Delete|",
            AppFixture.Row(await client.GetStringAsync("/Services/Index"), name));
        var edit = $"/Services/Edit/{service.Id}";
        // Edit needs the Id among the fields; an empty url fails validation.
        var emptyEdit = await AppFixture.PostForm(client, edit, new(fields) { ["Id"] = service.Id.ToString(), ["url"] = "" });
        Assert.Contains("The url field is required.", await emptyEdit.Content.ReadAsStringAsync());
        await AppFixture.PostForm(client, edit, new(fields) { ["Id"] = service.Id.ToString(), ["Name"] = name + "x" });
        Assert.Contains(name + "x", await client.GetStringAsync($"/Services/Details/{service.Id}"));
        await AppFixture.PostForm(client, $"/Services/Delete/{service.Id}", []);
        Assert.False(app.Db(db => db.Services.Any(s => s.Id == service.Id)));
    }

    [Fact]
    public async Task SubscribersList_shows_rows_and_charging_on_both_screens()
    {
        var client = await app.LoggedInClient();
        var service = app.AddService();
        var phone = AppFixture.NewPhone();
        await app.Subscribe(phone, service.Id, true);
        await app.Subscribe(AppFixture.NewPhone(), service.Id, true);
        // The charging total is sent with PUT through the SubscriptionLog API from a client
        // without login.
        await app.CreateClient().PutAsJsonAsync("/SubscriptionLog/AddTotalCharging", new { serviceId = service.Id, totalCharging = 7 });

        foreach (var screen in new[] { "Services", "SerSubscriber" })
        {
            var page = await client.GetStringAsync($"/{screen}/SubscribersList/{service.Id}");
            // Both screens render the same summary row, which includes the charging total 7.
            Assert.Equal("2|2|2|0|0|7|7|2|", AppFixture.Row(page, "<td>"));
            // Each subscriber row starts with the phone and its active flag.
            Assert.StartsWith(phone + "|True|", AppFixture.Row(page, phone));
        }
    }

    [Fact]
    public async Task Figures_by_date_on_screen_and_as_json()
    {
        var client = await app.LoggedInClient();
        var service = app.AddService();
        var leaving = AppFixture.NewPhone();
        await app.Subscribe(AppFixture.NewPhone(), service.Id, true);
        await app.Subscribe(leaving, service.Id, true);
        // Subscribing the same phone with false unsubscribes it on the same day.
        await app.Subscribe(leaving, service.Id, false);

        Assert.Contains(service.Name, await client.GetStringAsync("/Services/selectDay"));
        var page = await client.GetStringAsync($"/Services/selectDayResult?Id={service.Id}&date={DateTime.Today:yyyy-MM-dd}");
        // The day's row reflects the two subscriptions and the one unsubscription.
        Assert.Equal("2|2|2|0|1|2|", AppFixture.Row(page, "<td>"));
        var json = await client.GetFromJsonAsync<Dictionary<string, object>>($"/Services/APIBackToDay/{service.Id}");
        // The JSON endpoint reports the same day: one unsubscriber and a total of 2.
        Assert.Equal("1", json!["todayUnSubscriber"].ToString());
        Assert.Equal("2", json["total"].ToString());
    }

    [Fact]
    public async Task SerSubscriber_Index_groups_two_services_of_one_company()
    {
        var client = await app.LoggedInClient();
        var first = app.AddService(telecomCompany.ZainKSA);
        var second = app.AddService(telecomCompany.ZainKSA);
        var phone = AppFixture.NewPhone();
        await app.Subscribe(phone, first.Id, true);
        await app.Subscribe(phone, second.Id, true);

        // The first service's row is found by its name.
        var page = await client.GetStringAsync("/SerSubscriber/Index");

        // The row shows company, service, phone, active flag and today's date twice.
        Assert.Equal($"ZainKSA|{first.Name}|{phone}|True|{DateTime.Now.ToShortDateString()}|{DateTime.Now.ToShortDateString()}|", AppFixture.Row(page, first.Name));
        Assert.Contains(second.Name, page);
    }

    [Fact]
    public async Task MTNCancel_lists_MTN_services_and_a_days_unsubscribers()
    {
        var client = await app.LoggedInClient();
        var service = app.AddService(telecomCompany.MTN);
        var other = app.AddService();
        var leaving = AppFixture.NewPhone();
        await app.Subscribe(AppFixture.NewPhone(), service.Id, true);
        await app.Subscribe(leaving, service.Id, true);
        await app.Subscribe(leaving, service.Id, false);

        var index = await client.GetStringAsync("/MTNCancel/Index");
        // The MTN service appears on the index by its id, while a service of another company does
        // not.
        Assert.Contains(service.Id.ToString(), index);
        Assert.DoesNotContain(other.Name, index);
        var page = await client.GetStringAsync($"/MTNCancel/UnsubDetails?id={service.Id}&date={DateTime.Today:yyyy-MM-dd}");
        // Only the phone that left counts as the day's unsubscriber.
        Assert.Contains("Total: 1", page);
        Assert.StartsWith(leaving + "|", AppFixture.Row(page, leaving));
    }

    [Fact]
    public async Task Subscribers_create_edit_details_delete()
    {
        var client = await app.LoggedInClient();
        var phone = AppFixture.NewPhone();
        var empty = await AppFixture.PostForm(client, "/Subscribers/Create", new() { ["phone"] = "", ["create_at"] = "2026-12-01T10:00" });
        Assert.Contains("The phone field is required.", await empty.Content.ReadAsStringAsync());
        await AppFixture.PostForm(client, "/Subscribers/Create", new() { ["phone"] = phone, ["create_at"] = "2026-12-01T10:00" });
        // The edit route takes the phone as its key; an empty create_at fails validation.
        var emptyEdit = await AppFixture.PostForm(client, $"/Subscribers/Edit/{phone}", new() { ["phone"] = phone, ["create_at"] = "" });
        Assert.Contains("The create_at field is required.", await emptyEdit.Content.ReadAsStringAsync());
        await AppFixture.PostForm(client, $"/Subscribers/Edit/{phone}", new() { ["phone"] = phone, ["create_at"] = "2026-11-02T10:00" });
        Assert.Equal(new DateTime(2026, 11, 2, 10, 0, 0), app.Db(db => db.Subscribers.Single(s => s.phone == phone)).create_at);

        var service = app.AddService();
        await app.Subscribe(phone, service.Id, true);
        Assert.StartsWith(service.Name + "|True|", AppFixture.Row(await client.GetStringAsync($"/Subscribers/Details/{phone}"), service.Name));
        var total = app.Db(db => db.Subscribers.Count());
        // Ten rows per page, so the last page is (total + 9) / 10. It holds the remainder, or 10
        // when total is a multiple of 10: for example, 23 subscribers give page 3 with 3 rows.
        var lastPage = await client.GetStringAsync($"/Subscribers/Index?pageNumber={(total + 9) / 10}");
        Assert.Equal(total % 10 == 0 ? 10 : total % 10, AppFixture.Rows(lastPage));

        await AppFixture.PostForm(client, $"/Subscribers/Delete/{phone}", []);
        // Deleting a subscriber also removes its service subscriptions.
        Assert.False(app.Db(db => db.Subscribers.Any(s => s.phone == phone) || db.ServiceSubscribers.Any(s => s.subscriberPhone == phone)));
    }

    [Fact]
    public async Task Charging_day_month_year_per_service_and_its_logs()
    {
        var client = await app.LoggedInClient();
        var service = app.AddService();
        var day = new DateTime(2025, 3, 10);
        app.Db(db =>
        {
            // Charging logs on the chosen day, the day before, a month before and a year before.
            foreach (var (date, total) in new[] { (day.AddHours(18), 5), (day.AddDays(-1), 3), (day.AddMonths(-1), 4), (day.AddYears(-1), 100) })
                db.chargingServiceLogs.Add(new ChargingServiceLog { ServiceId = service.Id, Year = date.Year, Month = date.Month, Day = date.Day, TotalCharging = total, create_at = date });
            return db.SaveChanges();
        });

        var page = await client.GetStringAsync("/Charging/Index?date=2025-03-10");
        // For the chosen day, the row reads day 5, month 5 + 3 = 8 and year 8 + 4 = 12; the log a
        // year earlier falls outside all three.
        Assert.Equal($"{service.Name}|5|8|12|", AppFixture.Row(page, service.Name));
        // The service name links to its log page; the href is HTML-encoded, so it is decoded
        // before the request.
        var link = Regex.Match(page, $"href=\"([^\"]*)\">{service.Name}<").Groups[1].Value;
        var logs = await client.GetStringAsync(WebUtility.HtmlDecode(link));
        // Log rows show year, month and day without zero padding.
        Assert.Contains("2025-3-9|3|", AppFixture.Row(logs, "2025-3-9"));
        Assert.Contains("2025-3-10|5|", AppFixture.Row(logs, "2025-3-10"));
        Assert.Contains("<h1>Subscription log</h1>", await client.GetStringAsync("/SubscriptionLog/Index"));
    }

    [Fact]
    public async Task Screens_without_login_give_login_form()
    {
        // A client without login gets the login form instead of the screen.
        var page = await app.CreateClient().GetStringAsync("/Services/Index");
        Assert.Contains("<h1>Log in</h1>", page);
        // Without the cookie handler, the made-up X-Access-Token cookie is sent as-is on every
        // request, and every screen must still answer with the login form.
        var forged = app.CreateClient(new() { HandleCookies = false });
        forged.DefaultRequestHeaders.Add("Cookie", "X-Access-Token=any-value");
        foreach (var screen in new[] { "Services/Index", "SerSubscriber/Index", "MTNCancel/Index", "Subscribers/Index", "Charging/Index",
            "Charging/ServiceCharging", "AdCompanies/Index", "LandingPages/Index", "RenravelPushNotifyModels/Index" })
            Assert.Contains("<h1>Log in</h1>", await forged.GetStringAsync("/" + screen));
    }

    [Fact]
    public async Task Forms_posted_without_login_change_nothing()
    {
        var service = app.AddService(telecomCompany.Renravel);
        var phone = AppFixture.NewPhone();
        await app.Subscribe(phone, service.Id, true);
        // Rows are stored directly in the database so the anonymous deletes have something to act
        // on.
        var partner = new AdCompany { Id = Guid.NewGuid(), Name = "partner", CreateDate = DateTime.Now };
        var page = new LandingPage { ServiceId = service.Id, URL = "http://127.0.0.1:5100/checkusers", IsActive = true };
        var notification = new Models.RenravelPushNotifyModel { msisdn = "249911000011", service_code = "Q1", status = "1", sub_date = DateTime.Now, expire_date = "", retry_date = "", unsubscription = false, ServiceId = service.Id };
        app.Db(db => { db.AdCompany.Add(partner); db.LandingPage.Add(page); db.RenravelPushNotifyModels.Add(notification); return db.SaveChanges(); });
        var anonymous = app.CreateClient();
        var name = "svc-" + Guid.NewGuid().ToString("N")[..8];

        // An anonymous create and five anonymous deletes follow; afterwards the new service must
        // not exist and every stored row must remain.
        await AppFixture.PostForm(anonymous, "/Services/Create", new() { ["Name"] = name, ["dateLive"] = "2026-01-01T00:00", ["url"] = "http://127.0.0.1/", ["company"] = "1" });
        foreach (var delete in new[] { $"Services/Delete/{service.Id}", $"Subscribers/Delete/{phone}", $"AdCompanies/Delete/{partner.Id}",
            $"LandingPages/Delete/{page.Id}", $"RenravelPushNotifyModels/Delete/{notification.Id}" })
            await AppFixture.PostForm(anonymous, "/" + delete, []);

        Assert.False(app.Db(db => db.Services.Any(s => s.Name == name)));
        Assert.True(app.Db(db => db.Services.Any(s => s.Id == service.Id) && db.Subscribers.Any(s => s.phone == phone) && db.AdCompany.Any(a => a.Id == partner.Id)
            && db.LandingPage.Any(p => p.Id == page.Id) && db.RenravelPushNotifyModels.Any(n => n.Id == notification.Id)));
    }
}
