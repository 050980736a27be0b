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

        var response = await client.PostAsJsonAsync("/SubscriptionLog/CreatefromAPI",
            new { subscriberPhone = "249" + phone, serviceId = service.Id, status = true });

        response.EnsureSuccessStatusCode();
        Assert.True(app.Db(db => db.Subscribers.Any(s => s.phone == phone)));
        var link = app.Db(db => db.ServiceSubscribers.Single(ss => ss.ServiceId == service.Id));
        Assert.Equal(phone, link.subscriberPhone);
        Assert.True(link.IsSubscribed);
        var period = app.Db(db => db.Subscriptions.Include(s => s.serviceSubscriber).Single(s => s.serviceSubscriber.Id == link.Id));
        Assert.Null(period.end);
    }
}
