/*
 * Integration tests for landing pages. CRUD goes through the forms, then the check job runs
 * directly on a scoped ILandingPageService against one page on the stub server and one on a port
 * with no listener. Mails are read back from the fake SMTP server's HTTP API. The last test makes
 * a background job throw and checks that the error is recorded and the site still serves pages.
 */
using System.Net.Http.Json;
using System.Text.Json;
using CustomerSubscriptionDashBoard.Services;
using CustomerSubscriptionDashBoard.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace CustomerSubscriptionDashBoard.Tests;

/// <summary>
/// Landing pages and their checks; mail reaches the fake SMTP server that .ci/run starts.
/// </summary>
[Collection("app")]
public class LandingPagesTests(AppFixture app)
{
    /// <summary>
    /// Local parts of the five alert recipients, in the order the assertion expects.
    /// </summary>
    private static readonly string[] Alerts = ["alerts.one", "alerts.two", "alerts.three", "alerts.four", "alerts.five"];

    /// <summary>
    /// Each job gets its own scope because ILandingPageService is registered as scoped.
    /// </summary>
    private async Task Run(Func<ILandingPageService, Task> job)
    {
        using var scope = app.Services.CreateScope();
        await job(scope.ServiceProvider.GetRequiredService<ILandingPageService>());
    }

    /// <summary>
    /// Reads up to 1000 messages from the fake SMTP server and keeps the first recipient and the
    /// subject of each message whose subject contains subjectPart.
    /// </summary>
    private static async Task<List<(string to, string subject)>> Mails(string subjectPart)
    {
        var json = await new HttpClient().GetFromJsonAsync<JsonElement>("http://127.0.0.1:5080/api/messages?pageSize=1000");
        return json.GetProperty("results").EnumerateArray()
            .Select(m => (m.GetProperty("to")[0].GetString()!, m.GetProperty("subject").GetString()!))
            .Where(m => m.Item2.Contains(subjectPart)).ToList();
    }

    [Fact]
    public async Task Landing_page_create_edit_details_delete()
    {
        var client = await app.LoggedInClient();
        var service = app.AddService();
        var url = "http://127.0.0.1:5100/checkusers?" + Guid.NewGuid().ToString("N");
        // The URL input carries the required attribute, so a browser blocks an empty URL before
        // posting.
        Assert.Matches("<input required [^>]*name=\"URL\"", await client.GetStringAsync("/LandingPages/Create"));
        await AppFixture.PostForm(client, "/LandingPages/Create", new() { ["ServiceId"] = service.Id.ToString(), ["URL"] = url });
        var page = app.Db(db => db.LandingPage.Single(p => p.URL == url));
        // Posting Create with the Id of an existing page still answers 200 but leaves that page's
        // URL unchanged.
        var again = await AppFixture.PostForm(client, "/LandingPages/Create", new() { ["Id"] = page.Id.ToString(), ["ServiceId"] = service.Id.ToString(), ["URL"] = url + "y" });
        Assert.Equal(System.Net.HttpStatusCode.OK, again.StatusCode);
        Assert.Equal(url, app.Db(db => db.LandingPage.Single(p => p.Id == page.Id)).URL);
        var noUrl = await AppFixture.PostForm(client, "/LandingPages/Create", new() { ["ServiceId"] = service.Id.ToString(), ["URL"] = "" });
        Assert.Contains("The URL field is required.", await noUrl.Content.ReadAsStringAsync());
        // A new page starts active.
        Assert.StartsWith($"{url}|{service.Name}|True|", AppFixture.Row(await client.GetStringAsync("/LandingPages/Index"), url));

        // IsActive false is posted so the edit can be seen to switch the page off.
        var fields = new Dictionary<string, string>
        {
            ["Id"] = page.Id.ToString(), ["ServiceId"] = service.Id.ToString(), ["URL"] = url + "x", ["LastUpdate"] = "2026-12-01T10:00", ["IsActive"] = "false"
        };
        var empty = await AppFixture.PostForm(client, $"/LandingPages/Edit/{page.Id}", new(fields) { ["URL"] = "" });
        Assert.Contains("The URL field is required.", await empty.Content.ReadAsStringAsync());
        await AppFixture.PostForm(client, $"/LandingPages/Edit/{page.Id}", fields);
        Assert.Contains(url + "x", await client.GetStringAsync($"/LandingPages/Details/{page.Id}"));
        Assert.False(app.Db(db => db.LandingPage.Single(p => p.Id == page.Id)).IsActive);
        await AppFixture.PostForm(client, $"/LandingPages/Delete/{page.Id}", []);
        Assert.False(app.Db(db => db.LandingPage.Any(p => p.Id == page.Id)));
    }

    [Fact]
    public async Task Check_logs_each_page_and_a_page_going_down_mails_the_five_addresses_once()
    {
        var up = app.AddService();
        var down = app.AddService();
        app.Db(db =>
        {
            db.LandingPage.Add(new() { ServiceId = up.Id, URL = "http://127.0.0.1:5100/checkusers", IsActive = true, LastUpdate = DateTime.UtcNow });
            // Port 5999 is expected to have no listener, so this page counts as down.
            db.LandingPage.Add(new() { ServiceId = down.Id, URL = "http://127.0.0.1:5999/", IsActive = true, LastUpdate = DateTime.UtcNow });
            return db.SaveChanges();
        });

        // Two runs: each logs one status per page, yet the down mail must go out only once per
        // address.
        await Run(s => s.CheckLandingPage());
        await Run(s => s.CheckLandingPage());

        var pages = app.Db(db => db.LandingPage.Where(p => p.ServiceId == up.Id || p.ServiceId == down.Id)
            .Select(p => new { p.ServiceId, p.IsActive, logs = db.LandingPageLogs.Where(l => l.LandingPageId == p.Id).Select(l => l.Status).ToList() }).ToList());
        // Each page reads as its IsActive flag followed by its logged statuses in order.
        Assert.Equal("True:True,True", pages.Where(p => p.ServiceId == up.Id).Select(p => $"{p.IsActive}:{string.Join(",", p.logs)}").Single());
        Assert.Equal("False:False,False", pages.Where(p => p.ServiceId == down.Id).Select(p => $"{p.IsActive}:{string.Join(",", p.logs)}").Single());
        var mails = await Mails($"LANDING PAGE {down.Name} IS DOWN");
        // Recipients are compared by local part after sorting into the Alerts order.
        Assert.Equal(Alerts, mails.Select(m => m.to.Split('@')[0]).OrderBy(a => Array.IndexOf(Alerts, a)));
        Assert.Empty(await Mails($"LANDING PAGE {up.Name} IS DOWN"));

        // Mails are counted before and after, since earlier runs may already have sent this
        // subject.
        var before = (await Mails("List of LANDING PAGE DOWN")).Count;
        await Run(s => s.SendEmailDownPages());
        // The summary of down pages adds exactly five messages.
        Assert.Equal(before + 5, (await Mails("List of LANDING PAGE DOWN")).Count);
    }

    [Fact]
    public async Task Ten_minute_run_that_throws_is_logged_and_the_program_goes_on()
    {
        var client = await app.LoggedInClient();
        var service = app.AddService(telecomCompany.Renravel);
        // A notification whose sub_date was cleared through its Edit form: the day's report throws on it.
        var cleared = new Models.RenravelPushNotifyModel { msisdn = "249911000012", service_code = "Q1", status = "1", expire_date = "", retry_date = "", unsubscription = false,
            ServiceId = service.Id, createDate = DateTime.Now, Day = DateTime.Now.Day, Month = DateTime.Now.Month, Year = DateTime.Now.Year };
        app.Db(db => { db.RenravelPushNotifyModels.Add(cleared); return db.SaveChanges(); });
        try
        {
            // refreshDayTotal is called directly on the registered hosted instance with a null
            // argument. The loop then polls up to 100 times at 100 ms, about ten seconds, for the
            // error to be recorded.
            app.Services.GetServices<IHostedService>().OfType<BackgroundJobsService>().Single().refreshDayTotal(null!);
            for (var i = 0; i < 100 && !app.Errors.Any(e => e is InvalidOperationException); i++) await Task.Delay(100);

            Assert.Contains(app.Errors, e => e is InvalidOperationException);
            // The app still serves pages after the job failed.
            Assert.Contains("<h1>Main menu</h1>", await client.GetStringAsync("/Users/MainPage"));
        }
        finally
        {
            // The row is removed even when an assertion fails, so later day runs on the shared
            // database do not throw on it.
            app.Db(db => db.RenravelPushNotifyModels.Where(n => n.Id == cleared.Id).ExecuteDelete());
        }
    }
}
