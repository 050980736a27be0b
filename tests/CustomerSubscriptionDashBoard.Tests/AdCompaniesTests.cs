/*
 * Integration tests for ad partners against the running app. Each test adds partners through the
 * Create form, records clicks anonymously through AdClick and confirms them with a phone through
 * ConfirmAdClick. It then checks the stored rows, the rendered tables, the requests the callback
 * stub recorded, or the click report. Names and click ids are random, so tests sharing the app and
 * database do not see each other's rows.
 */
using System.Net.Http.Json;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.Services;
using Microsoft.Extensions.DependencyInjection;

namespace CustomerSubscriptionDashBoard.Tests;

/// <summary>
/// Ad partners, their clicks and the day's click report; the callback is the stub of .ci/run.
/// </summary>
[Collection("app")]
public class AdCompaniesTests(AppFixture app)
{
    /// <summary>
    /// Callback endpoint on the stub server; the test for failed callbacks appends /fail to it for
    /// a partner whose callback is expected to fail.
    /// </summary>
    private const string Callback = "http://127.0.0.1:5100/callback";

    /// <summary>
    /// Creates a partner through the form with parameters click_id and sub1, then reads the stored
    /// row back by its random name, which is why that name must be unique.
    /// </summary>
    private async Task<AdCompany> AddPartner(HttpClient client, string callBackUrl)
    {
        var name = "partner-" + Guid.NewGuid().ToString("N")[..8];
        await AppFixture.PostForm(client, "/AdCompanies/Create", new()
        {
            ["name"] = name, ["description"] = "d", ["paramaters"] = "click_id,sub1", ["callBackUrl"] = callBackUrl
        });
        return app.Db(db => db.AdCompany.Single(a => a.Name == name));
    }

    /// <summary>
    /// Clicks come from a fresh client without login and carry an empty phone number;
    /// EnsureSuccessStatusCode makes any non-2xx answer fail the test.
    /// </summary>
    private async Task Click(string clickId, AdCompany partner, Service service) =>
        (await app.CreateClient().GetAsync($"/AdCompanies/AdClick?clickId={clickId}&adCompanyId={partner.Id}&phoneNumber=&serviceId={service.Id}")).EnsureSuccessStatusCode();

    private async Task Confirm(string clickId, Service service, string phone) =>
        (await app.CreateClient().PostAsJsonAsync("/AdCompanies/ConfirmAdClick", new { clickId, serviceId = service.Id, phoneNumber = phone })).EnsureSuccessStatusCode();

    [Fact]
    public async Task Partner_create_with_parameters_edit_details_delete()
    {
        var client = await app.LoggedInClient();
        // An empty name re-renders the form with the validation message instead of redirecting.
        var empty = await AppFixture.PostForm(client, "/AdCompanies/Create", new() { ["name"] = "", ["description"] = "d", ["paramaters"] = "a", ["callBackUrl"] = Callback });
        Assert.Contains("The name field is required.", await empty.Content.ReadAsStringAsync());
        var partner = await AddPartner(client, Callback);
        // The comma-separated paramaters field is stored split into a list.
        Assert.Equal(["click_id", "sub1"], partner.Params!);
        // The Index row lists name, description, the joined parameters and the callback URL.
        Assert.Contains($"{partner.Name}|d|click_id,sub1|{Callback}|", AppFixture.Row(await client.GetStringAsync("/AdCompanies/Index"), partner.Name));

        var edit = $"/AdCompanies/Edit/{partner.Id}";
        var fields = new Dictionary<string, string>
        {
            ["Id"] = partner.Id.ToString(), ["Name"] = partner.Name + "x", ["Description"] = "d2", ["CallBackUrl"] = Callback,
            ["CreateDate"] = partner.CreateDate.ToString("yyyy-MM-ddTHH:mm:ss")
        };
        var emptyEdit = await AppFixture.PostForm(client, edit, new(fields) { ["Name"] = "" });
        Assert.Contains("The Name field is required.", await emptyEdit.Content.ReadAsStringAsync());
        // Params is posted twice as a repeated form key to set a two-item list, and the
        // anti-forgery token from the Edit page is added by hand.
        await client.PostAsync(edit, new FormUrlEncodedContent([.. fields, new("Params", "cid"), new("Params", "s2"),
            new("__RequestVerificationToken", AppFixture.Token(await client.GetStringAsync(edit)))]));
        Assert.Contains("cid,s2", await client.GetStringAsync($"/AdCompanies/Details/{partner.Id}"));

        await AppFixture.PostForm(client, $"/AdCompanies/Delete/{partner.Id}", []);
        Assert.False(app.Db(db => db.AdCompany.Any(a => a.Id == partner.Id)));
    }

    [Fact]
    public async Task Confirmed_click_is_Done_on_2xx_callback_once_and_stays_Confirm_otherwise()
    {
        var client = await app.LoggedInClient();
        var service = app.AddService();
        var good = await AddPartner(client, Callback);
        // This partner's callback goes to the /fail path, so its confirmation is expected not to
        // complete.
        var bad = await AddPartner(client, Callback + "/fail");
        var done = Guid.NewGuid().ToString("N");
        var failed = Guid.NewGuid().ToString("N");
        await Click(done, good, service);
        await Click(failed, bad, service);

        await Confirm(done, service, "249911000001");
        await Confirm(failed, service, "249911000002");
        // Confirming the same click a second time must not call the partner's callback again.
        await Confirm(done, service, "249911000001");

        Assert.Equal(ClickStatus.Done, app.Db(db => db.AdCompanyClicks.Single(c => c.ClickId == done)).Status);
        var unconfirmed = app.Db(db => db.AdCompanyClicks.Single(c => c.ClickId == failed));
        // The failed callback leaves the click at Confirm, but the phone from the confirmation is
        // still stored.
        Assert.Equal((ClickStatus.Confirm, "249911000002"), (unconfirmed.Status, unconfirmed.PhoneNumber));
        // The stub lists the requests it received; exactly one entry must be the callback carrying
        // this click id as click_id.
        var recorded = await new HttpClient().GetFromJsonAsync<string[]>("http://127.0.0.1:5100/recorded");
        Assert.Single(recorded!, $"callback ?click_id={done}");
    }

    [Fact]
    public async Task SearchClickAd_by_service_dates_partner_and_phone()
    {
        var client = await app.LoggedInClient();
        var service = app.AddService();
        var partner = await AddPartner(client, Callback);
        var other = await AddPartner(client, Callback);
        var first = Guid.NewGuid().ToString("N");
        await Click(first, partner, service);
        await Click(Guid.NewGuid().ToString("N"), other, service);
        await Confirm(first, service, "249911000003");
        // A window of one hour either side of now covers the clicks just made; s is the sortable
        // date-time format.
        var range = $"/AdCompanies/SearchClickAd?from={DateTime.Now.AddHours(-1):s}&to={DateTime.Now.AddHours(1):s}&serviceId={service.Id}";

        var all = await client.GetStringAsync(range + "&phoneNumber=");
        var byPartner = await client.GetStringAsync(range + $"&adCompanyId={partner.Id}&phoneNumber=");
        // A partial phone number finds the click stored with the full one.
        var byPhone = await client.GetStringAsync(range + "&phoneNumber=911000003");

        Assert.Contains("<p>2 clicks</p>", all);
        // The first cell of the row is the click id.
        Assert.Equal($"{first}|", AppFixture.Row(byPartner, first)[..(first.Length + 1)]);
        Assert.Contains("<p>1 clicks</p>", byPartner);
        Assert.EndsWith($"|{partner.Name}|{service.Name}|249911000003|Done|", AppFixture.Row(byPhone, first));
        Assert.Contains("<p>1 clicks</p>", byPhone);
    }

    [Fact]
    public async Task Day_report_counts_clicks_and_month_conversions_move_on_recalculation()
    {
        var client = await app.LoggedInClient();
        var service = app.AddService();
        var partner = await AddPartner(client, Callback);
        // Three clicks, of which only the first is confirmed before the day is recalculated.
        var clicks = Enumerable.Range(0, 3).Select(_ => Guid.NewGuid().ToString("N")).ToList();
        foreach (var click in clicks) await Click(click, partner, service);
        await Confirm(clicks[0], service, "249911000004");
        var today = DateTime.Now.ToString("yyyy-MM-dd");
        (await client.GetAsync($"/AdCompanies/ReCaluclateDay?date={today}")).EnsureSuccessStatusCode();
        // The partner's row for the day shows the three clicks among its figures.
        Assert.Equal($"{partner.Name}|{service.Name}|3|0|1|1|", AppFixture.Row(await client.GetStringAsync($"/AdCompanies/TotalAdClick?date={today}"), partner.Name));

        await Confirm(clicks[1], service, "249911000005");
        // The report service is scoped, so it is resolved from a scope of its own and called
        // directly rather than through a scheduled run.
        using (var scope = app.Services.CreateScope())
        {
            await scope.ServiceProvider.GetRequiredService<IAdClickReportService>().CalculateReport(DateTime.Now);
        }

        var report = app.Db(db => db.AdClickReports.Single(r => r.ServiceId == service.Id && r.AdCompanyId == partner.Id));
        // After the second confirmation, both the total conversions and the month's conversions
        // count 2.
        Assert.Equal((2, 2), (report.TotalConversion, report.ClickConversionByMonth));
    }
}
