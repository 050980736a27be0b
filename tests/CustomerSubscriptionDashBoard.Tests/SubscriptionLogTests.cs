using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;

namespace CustomerSubscriptionDashBoard.Tests;

[Collection("app")]
public class SubscriptionLogTests(AppFixture app)
{
    private readonly HttpClient client = app.CreateClient();

    [Fact]
    public async Task CreatefromAPI_stores_subscriber_link_and_open_period()
    {
        var service = app.AddService();
        var phone = AppFixture.NewPhone();

        // The phone is sent with a "249" prefix, but the subscriber and the link are expected
        // under the bare number.
        var response = await client.PostAsJsonAsync("/SubscriptionLog/CreatefromAPI",
            new { subscriberPhone = "249" + phone, serviceId = service.Id, status = true });

        response.EnsureSuccessStatusCode();
        Assert.True(app.Db(db => db.Subscribers.Any(s => s.phone == phone)));
        var link = app.Db(db => db.ServiceSubscribers.Single(ss => ss.ServiceId == service.Id));
        Assert.Equal(phone, link.subscriberPhone);
        Assert.True(link.IsSubscribed);
        // Include loads the link so the period can be matched by link Id; a null end means the
        // period is still open.
        var period = app.Db(db => db.Subscriptions.Include(s => s.serviceSubscriber).Single(s => s.serviceSubscriber.Id == link.Id));
        Assert.Null(period.end);
    }

    [Fact]
    public async Task Unsubscribe_closes_period_repeat_is_ignored_resubscribe_opens_another()
    {
        var service = app.AddService();
        var phone = AppFixture.NewPhone();
        // Subscribe with a leading "0", unsubscribe twice, then resubscribe. The first period is
        // expected to close with days 1 on the same day. The repeated unsubscribe opens no new
        // period, yet all four calls are logged.
        await app.Subscribe("0" + phone, service.Id, true);
        await app.Subscribe(phone, service.Id, false);
        await app.Subscribe(phone, service.Id, false);
        await app.Subscribe(phone, service.Id, true);

        var periods = app.Db(db => db.Subscriptions.Where(s => s.serviceSubscriber.subscriberPhone == phone).OrderBy(s => s.Id).ToList());
        Assert.Equal(2, periods.Count);
        Assert.Equal(1, periods[0].days);
        Assert.NotNull(periods[0].end);
        Assert.Null(periods[1].end);
        Assert.Equal(4, app.Db(db => db.ServiceSubscriberLogs.Count(l => l.ServiceSubscriber.subscriberPhone == phone)));
        Assert.True(app.Db(db => db.ServiceSubscribers.Single(ss => ss.subscriberPhone == phone)).IsSubscribed);
    }

    [Fact]
    public async Task Number_of_eleven_characters_is_not_stored()
    {
        var service = app.AddService();
        // This number is expected to be rejected, so no link for the service is stored.
        await app.Subscribe("24991234567", service.Id, true);
        Assert.False(app.Db(db => db.ServiceSubscribers.Any(ss => ss.ServiceId == service.Id)));
    }

    [Fact]
    public async Task CaluclateSubscribers_writes_todays_row_with_subscribed_count_over_AddTotalCharging()
    {
        var service = app.AddService();
        await app.Subscribe(AppFixture.NewPhone(), service.Id, true);
        await app.Subscribe(AppFixture.NewPhone(), service.Id, true);
        (await client.PutAsJsonAsync("/SubscriptionLog/AddTotalCharging", new { serviceId = service.Id, totalCharging = 9 })).EnsureSuccessStatusCode();
        // AddTotalCharging stores the given value on the service's single charging row.
        // CaluclateSubscribers then overwrites it with the subscribed count of 2 and stamps
        // today's UTC date.
        Assert.Equal(9, app.Db(db => db.chargingServiceLogs.Single(c => c.ServiceId == service.Id)).TotalCharging);

        (await client.GetAsync("/SubscriptionLog/CaluclateSubscribers")).EnsureSuccessStatusCode();

        var row = app.Db(db => db.chargingServiceLogs.Single(c => c.ServiceId == service.Id));
        Assert.Equal(2, row.TotalCharging);
        Assert.Equal((DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day), (row.Year, row.Month, row.Day));
    }

    [Fact]
    public async Task TotalChargingDays_counts_open_periods_up_to_today()
    {
        var service = app.AddService();
        await app.Subscribe(AppFixture.NewPhone(), service.Id, true);
        // The expected total sums all subscriptions, not only this service's. Closed periods count
        // their days; open ones count local-date days from start inclusive, so a period started
        // today counts 1.
        var expected = app.Db(db => db.Subscriptions.ToList().Sum(s => s.days ?? (DateTime.Now.Date - s.start.Date).TotalDays + 1));

        var total = await client.GetFromJsonAsync<double>("/Subscription/TotalChargingDays");

        Assert.Equal(expected, total);
    }

    [Fact]
    public async Task CheckUsers_posts_each_phone_of_the_list_back_with_the_token()
    {
        const string api = "http://127.0.0.1:5100/checkusers";
        app.AddService(checkUsersApi: api);
        var stub = new HttpClient();
        var phones = await stub.GetFromJsonAsync<List<Dictionary<string, string>>>(api);
        var token = await stub.GetFromJsonAsync<string>(api + "/token");
        // The recorder's list keeps growing, so only the entries added after this count are
        // attributed to CheckUsers.
        var before = (await stub.GetFromJsonAsync<List<string>>("http://127.0.0.1:5100/recorded"))!.Count;

        (await client.GetAsync("/SubscriptionLog/CheckUsers")).EnsureSuccessStatusCode();

        var posted = (await stub.GetFromJsonAsync<List<string>>("http://127.0.0.1:5100/recorded"))!.Skip(before).ToList();
        Assert.NotEmpty(phones!);
        // Every phone from the list must be posted back as "checkusers {token} {phone}".
        Assert.All(phones!, p => Assert.Contains($"checkusers {token} {p["phone"]}", posted));
    }
}
