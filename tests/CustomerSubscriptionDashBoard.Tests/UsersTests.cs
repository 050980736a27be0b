/*
 * Integration tests for login and main-page access, using the fixture's helpers to create users
 * and log in.
 */
using System.Net;

namespace CustomerSubscriptionDashBoard.Tests;

[Collection("app")]
public class UsersTests(AppFixture app)
{
    [Fact]
    public async Task Created_user_logs_in_with_typed_password_and_sees_menu()
    {
        var name = await app.CreateUser();

        // A successful login is expected to end on /Users/MainPage after redirects and to show the
        // menu links.
        var login = await AppFixture.LogIn(app.CreateClient(), name);

        Assert.Contains("/Users/MainPage", login.RequestMessage!.RequestUri!.AbsolutePath, StringComparison.OrdinalIgnoreCase);
        var menu = await login.Content.ReadAsStringAsync();
        Assert.Contains("href=\"/RenravelPushNotifyModels/TotalByDate\"", menu);
        Assert.Contains("href=\"/Services/Index\"", menu);
    }

    [Fact]
    public async Task Wrong_password_gives_login_form_and_no_token()
    {
        // Cookie handling is off, so the login response's own Set-Cookie header can be checked for
        // an X-Access-Token.
        var client = app.CreateClient(new() { HandleCookies = false });
        var name = await app.CreateUser();

        var login = await client.PostAsync("/Users/LogIn", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["UserName"] = name, ["Password"] = "Wrong-456"
        }));

        Assert.Equal(HttpStatusCode.OK, login.StatusCode);
        Assert.Contains("<h1>Log in</h1>", await login.Content.ReadAsStringAsync());
        Assert.DoesNotContain(login.Headers.TryGetValues("Set-Cookie", out var set) ? set : [], c => c.StartsWith("X-Access-Token"));
    }

    [Fact]
    public async Task MainPage_and_a_second_user_without_login_give_login_form()
    {
        await app.CreateUser();
        var client = app.CreateClient();
        var response = await client.GetAsync("/Users/MainPage");
        Assert.Contains("<h1>Log in</h1>", await response.Content.ReadAsStringAsync());

        // Creating a user from this client, which is not logged in, is expected to fail: the name
        // cannot log in and no such user is stored.
        var name = await AppFixture.CreateUser(client);
        Assert.Contains("<h1>Log in</h1>", await (await AppFixture.LogIn(client, name)).Content.ReadAsStringAsync());
        Assert.False(app.Db(db => db.Users.Any(u => u.UserName == name)));
    }
}
