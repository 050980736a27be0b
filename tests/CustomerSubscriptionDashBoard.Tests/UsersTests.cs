using System.Net;

namespace CustomerSubscriptionDashBoard.Tests;

[Collection("app")]
public class UsersTests(AppFixture app)
{
    [Fact]
    public async Task Created_user_logs_in_with_typed_password_and_sees_menu()
    {
        var client = app.CreateClient();
        var name = "user" + Guid.NewGuid().ToString("N")[..8];
        await AppFixture.PostForm(client, "/Users/Create", new() { ["UserName"] = name, ["Password"] = AppFixture.Password });

        var login = await AppFixture.PostForm(client, "/Users/LogIn", new() { ["UserName"] = name, ["Password"] = AppFixture.Password });

        Assert.Contains("/Users/MainPage", login.RequestMessage!.RequestUri!.AbsolutePath, StringComparison.OrdinalIgnoreCase);
        var menu = await login.Content.ReadAsStringAsync();
        Assert.Contains("href=\"/RenravelPushNotifyModels/TotalByDate\"", menu);
        Assert.Contains("href=\"/Services/Index\"", menu);
    }

    [Fact]
    public async Task Wrong_password_gives_login_form_and_no_token()
    {
        var client = app.CreateClient(new() { HandleCookies = false });
        var name = "user" + Guid.NewGuid().ToString("N")[..8];
        var cookies = app.CreateClient();
        await AppFixture.PostForm(cookies, "/Users/Create", new() { ["UserName"] = name, ["Password"] = AppFixture.Password });

        var login = await client.PostAsync("/Users/LogIn", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["UserName"] = name, ["Password"] = "Wrong-456"
        }));

        Assert.Equal(HttpStatusCode.OK, login.StatusCode);
        Assert.Contains("<h1>Log in</h1>", await login.Content.ReadAsStringAsync());
        Assert.DoesNotContain(login.Headers.TryGetValues("Set-Cookie", out var set) ? set : [], c => c.StartsWith("X-Access-Token"));
    }

    [Fact]
    public async Task MainPage_without_login_gives_login_form()
    {
        var response = await app.CreateClient().GetAsync("/Users/MainPage");
        Assert.Contains("<h1>Log in</h1>", await response.Content.ReadAsStringAsync());
    }
}
