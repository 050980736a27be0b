using CustomerSubscriptionDashBoard.Data;
using CustomerSubscriptionDashBoard.Entities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Concurrent;
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using System.Text.RegularExpressions;

namespace CustomerSubscriptionDashBoard.Tests;

/// <summary>
/// The program as Program.cs joins it, on the MariaDB that .ci/run starts.
/// </summary>
public class AppFixture : WebApplicationFactory<Program>
{
    // A database of the tests' own, new for each run, so the timers that run at start find no rows.
    private const string Database = "Server=127.0.0.1;Port=3306;Database=dashboard_tests;User=dashboard;Password=dashboard";

    public AppFixture()
    {
        new DBcontext(new DbContextOptionsBuilder<DBcontext>().UseMySql(Database, ServerVersion.AutoDetect(Database)).Options).Database.EnsureDeleted();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseSetting("ConnectionStrings:DefaultConnection", Database)
        .ConfigureLogging(logging => logging.AddProvider(new ErrorLog(Errors)));

    /// <summary>
    /// The exceptions that the program logged as errors.
    /// </summary>
    public readonly ConcurrentQueue<Exception> Errors = new();

    private sealed class ErrorLog(ConcurrentQueue<Exception> errors) : ILoggerProvider, ILogger
    {
        public ILogger CreateLogger(string category) => this;
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel level) => level >= LogLevel.Error;
        public void Log<TState>(LogLevel level, EventId id, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (exception != null && IsEnabled(level)) errors.Enqueue(exception);
        }
        public void Dispose() { }
    }

    public T Db<T>(Func<DBcontext, T> read)
    {
        using var scope = Services.CreateScope();
        return read(scope.ServiceProvider.GetRequiredService<DBcontext>());
    }

    public Service AddService(telecomCompany company = telecomCompany.Zain, string checkUsersApi = "")
    {
        var service = new Service
        {
            Id = Guid.NewGuid(), Name = "svc-" + Guid.NewGuid().ToString("N")[..8], url = "http://127.0.0.1/",
            CheckUsersAPI = checkUsersApi, company = company,
            CreatedDate = DateTime.Now, UpdatedDate = DateTime.Now, dateLive = DateTime.Now
        };
        Db(db => { db.Services.Add(service); return db.SaveChanges(); });
        return service;
    }

    private HttpClient? firstUser;

    /// <summary>
    /// A client logged in through Users/LogIn as a new user.
    /// </summary>
    public async Task<HttpClient> LoggedInClient()
    {
        var client = CreateClient();
        await LogIn(client, await CreateUser());
        return client;
    }

    /// <summary>
    /// A new user made through Users/Create: the first one with no login, the others by that first user.
    /// </summary>
    public async Task<string> CreateUser()
    {
        if (firstUser == null)
        {
            var client = CreateClient();
            await LogIn(client, await CreateUser(client));
            firstUser = client;
        }
        return await CreateUser(firstUser);
    }

    public static async Task<string> CreateUser(HttpClient client)
    {
        var name = "user" + Guid.NewGuid().ToString("N")[..8];
        await PostForm(client, "/Users/Create", new() { ["UserName"] = name, ["Password"] = Password });
        return name;
    }

    public static Task<HttpResponseMessage> LogIn(HttpClient client, string name) =>
        PostForm(client, "/Users/LogIn", new() { ["UserName"] = name, ["Password"] = Password });

    public const string Password = "Secret-123";

    /// <summary>
    /// Opens the form page for its antiforgery token, then posts the fields to the same address.
    /// </summary>
    public static async Task<HttpResponseMessage> PostForm(HttpClient client, string url, Dictionary<string, string> fields)
    {
        fields["__RequestVerificationToken"] = Token(await client.GetStringAsync(url));
        return await client.PostAsync(url, new FormUrlEncodedContent(fields));
    }

    public static string Token(string page) =>
        Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

    /// <summary>
    /// The table row of a page that holds text, its tags and spaces dropped: "a|b|c|".
    /// </summary>
    public static string Row(string page, string text)
    {
        var row = Regex.Matches(page, "<tr>(.*?)</tr>", RegexOptions.Singleline).First(m => m.Value.Contains(text)).Groups[1].Value;
        return Regex.Replace(Regex.Replace(row, "</t[dh]>", "|"), "<[^>]+>|\\s+", "");
    }

    public static int Rows(string page) => Regex.Matches(page, "<tr>\\s*<td>").Count;

    public async Task Subscribe(string phone, Guid serviceId, bool status)
    {
        var response = await CreateClient().PostAsJsonAsync("/SubscriptionLog/CreatefromAPI", new { subscriberPhone = phone, serviceId, status });
        response.EnsureSuccessStatusCode();
    }

    public static string NewPhone() => "9" + Random.Shared.Next(10000000, 99999999);
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }
