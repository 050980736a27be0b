// Stand-in for two outside servers, on 127.0.0.1 only:
// - the services' check-users API (SubscriptionLog/CheckUsers): GET /checkusers answers the phone
//   list given by --Phones (comma-separated), GET /checkusers/token the token given by --Token, and
//   POST /checkusers records each {"token","phone"} posted back;
// - an ad partner's conversion callback (AdCompanies/ConfirmAdClick): GET /callback answers 200 and
//   records the query string; GET /callback/fail answers 500.
// GET /recorded lists what was recorded, in order.
using System.Collections.Concurrent;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var phones = (app.Configuration["Phones"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
var token = app.Configuration["Token"] ?? "stub-token";
var recorded = new ConcurrentQueue<string>();

app.MapGet("/checkusers", () => phones.Select(phone => new { phone }));
app.MapGet("/checkusers/token", () => Results.Json(token));
app.MapPost("/checkusers", (PhonePost post) => recorded.Enqueue($"checkusers {post.token} {post.phone}"));
app.MapGet("/callback", (HttpRequest request) => recorded.Enqueue($"callback {request.QueryString}"));
app.MapGet("/callback/fail", () => Results.StatusCode(500));
app.MapGet("/recorded", () => recorded);

app.Run();

record PhonePost(string token, string phone);
