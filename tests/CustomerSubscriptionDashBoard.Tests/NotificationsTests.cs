/*
 * Integration tests for provider push notifications on Renravel services. They post notifications
 * through the anonymous API and the logged-in form, find them across the paged Index, recalculate
 * a month and read the day totals. They also check that Edit keeps the service, amount and day
 * while changing the other fields.
 */
using System.Net.Http.Json;
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.Tests;

/// <summary>
/// Provider push notifications and the daily reports of the Renravel services.
/// </summary>
[Collection("app")]
public class NotificationsTests(AppFixture app)
{
    /// <summary>
    /// JSON body in the provider's field names; sub_date is the current time in the format written
    /// here.
    /// </summary>
    private static object Notification(Service service, string msisdn, string amount, bool unsubscription) => new
    {
        msisdn, service_code = "Q1", status = "1", sub_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm.ss.f"),
        amount, unsubscription, serviceId = service.Id
    };

    [Fact]
    public async Task Api_and_form_notifications_show_in_Index_and_in_TotalByDate_after_ReCaluclateYear()
    {
        var client = await app.LoggedInClient();
        var service = app.AddService(telecomCompany.Renravel);
        var msisdn = "2499" + AppFixture.NewPhone();
        (await app.CreateClient().PostAsJsonAsync("/RenravelPushNotifyModels/CreatefromAPI", Notification(service, msisdn, "2.5", false))).EnsureSuccessStatusCode();
        await AppFixture.PostForm(client, "/RenravelPushNotifyModels/Create", new()
        {
            ["serviceId"] = service.Id.ToString(), ["msisdn"] = msisdn + "1", ["service_code"] = "Q1", ["status"] = "1",
            ["sub_date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm.ss.f"), ["amount"] = "3", ["unsubscription"] = "true"
        });

        var ids = app.Db(db => db.RenravelPushNotifyModels.Where(n => n.ServiceId == service.Id).Select(n => n.Id).ToList());
        Assert.Equal(2, ids.Count);
        // Pages of ten rows, rounded up: 23 rows give (23 + 9) / 10 = 3 pages.
        var pages = app.Db(db => (db.RenravelPushNotifyModels.Count() + 9) / 10);
        // All pages are fetched together and joined, since the new rows can fall on any page.
        var index = string.Concat(await Task.WhenAll(Enumerable.Range(1, pages).Select(p => client.GetStringAsync($"/RenravelPushNotifyModels/Index?pageNumber={p}"))));
        // Appending < matches the cell that ends at msisdn, not the form notification whose msisdn
        // has a trailing 1.
        Assert.StartsWith($"{msisdn}|Q1|1|", AppFixture.Row(index, msisdn + "<"));

        (await client.GetAsync($"/RenravelPushNotifyModels/ReCaluclateYear?month={DateTime.Now.Month}")).EnsureSuccessStatusCode();
        var totals = await client.GetStringAsync($"/RenravelPushNotifyModels/TotalByDate?date={DateTime.Now:yyyy-MM-dd}");
        // The two notifications, with amounts 2.5 and 3, sum to 5.5 in the service's row.
        Assert.Equal($"{service.Name}|2|5.5|2|1|2|5.5|2|5.5|", AppFixture.Row(totals, service.Name));
        // A service added after the recalculation must not appear in the day totals.
        var added = app.AddService(telecomCompany.Renravel);
        var later = await client.GetStringAsync($"/RenravelPushNotifyModels/TotalByDate?date={DateTime.Now:yyyy-MM-dd}");
        Assert.Contains(service.Name, later);
        Assert.DoesNotContain(added.Name, later);
        Assert.Equal(System.Net.HttpStatusCode.OK, (await client.GetAsync("/RenravelPushNotifyModels/GetReport")).StatusCode);
    }

    [Fact]
    public async Task Notification_edit_keeps_service_and_figures_details_delete()
    {
        var client = await app.LoggedInClient();
        var service = app.AddService(telecomCompany.Renravel);
        var created = await (await app.CreateClient().PostAsJsonAsync("/RenravelPushNotifyModels/CreatefromAPI",
            Notification(service, "249911000009", "4", false))).Content.ReadFromJsonAsync<Dictionary<string, object>>();
        // The API answers with the stored notification as JSON, and its id is used for Edit,
        // Details and Delete.
        var id = created!["id"].ToString();
        var fields = new Dictionary<string, string>
        {
            ["msisdn"] = "249911000010", ["service_code"] = "Q2", ["status"] = "1", ["sub_date"] = "2026-12-01T10:00",
            ["expire_date"] = "2027-01-01", ["retry_date"] = "2026-12-20", ["createDate"] = "2026-12-01T10:00"
        };
        var form = await client.GetStringAsync($"/RenravelPushNotifyModels/Edit/{id}");
        // Hidden inputs are copied from the rendered form so they are posted back with their
        // current values.
        foreach (var hidden in new[] { "Id", "ServiceId", "amount", "previous_subscribed", "unsubscription", "Day", "Month", "Year" })
            fields[hidden] = System.Text.RegularExpressions.Regex.Match(form, $"name=\"{hidden}\" value=\"([^\"]*)\"").Groups[1].Value;

        var empty = await AppFixture.PostForm(client, $"/RenravelPushNotifyModels/Edit/{id}", new(fields) { ["msisdn"] = "" });
        Assert.Contains("The msisdn field is required.", await empty.Content.ReadAsStringAsync());
        await AppFixture.PostForm(client, $"/RenravelPushNotifyModels/Edit/{id}", fields);

        var stored = app.Db(db => db.RenravelPushNotifyModels.Single(n => n.Id == int.Parse(id!)));
        // The edit changed msisdn and the dates, yet the service, the amount 4 and the day of
        // creation stay as they were.
        Assert.Equal(("249911000010", service.Id, 4m, DateTime.Now.Day), (stored.msisdn, stored.ServiceId, stored.amount!.Value, stored.Day));
        Assert.Contains("249911000010", await client.GetStringAsync($"/RenravelPushNotifyModels/Details/{id}"));
        await AppFixture.PostForm(client, $"/RenravelPushNotifyModels/Delete/{id}", []);
        Assert.False(app.Db(db => db.RenravelPushNotifyModels.Any(n => n.Id == stored.Id)));
    }
}
