/*
 * Starts the web app. It registers the MySQL-backed context with Identity stored in it, two
 * configuration sections, the repository, the scoped services, a hosted background service and
 * MVC. It then creates the schema if absent, sets routing, authentication and the default route,
 * starts the scheduler and serves requests.
 */
using CustomerSubscriptionDashBoard.DTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.GenericRepository;
using CustomerSubscriptionDashBoard.Helpers;
using CustomerSubscriptionDashBoard.Scheduler;
using CustomerSubscriptionDashBoard.Services;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;

var builder = WebApplication.CreateBuilder(args);

var connectionString = builder.Configuration.GetConnectionString("DefaultConnection");
// AutoDetect connects to the server to read its version, so the database must be reachable when
// the app starts.
var serverVersion = ServerVersion.AutoDetect(connectionString);
builder.Services.AddDbContext<DBcontext>(options => options.UseMySql(connectionString, serverVersion));
builder.Services.AddIdentity<User, IdentityRole>().AddEntityFrameworkStores<DBcontext>();
builder.Services.Configure<MailSettings>(builder.Configuration.GetSection("MailSettings"));
builder.Services.Configure<SettingsHelper>(builder.Configuration.GetSection("SettingsHelper"));

builder.Services.AddHttpContextAccessor();
// One HttpClient instance is shared by every service that takes it.
builder.Services.AddSingleton<HttpClient>();
builder.Services.AddSingleton<SecurityJwtHelper>();
// Open generic registration: IGenericRepository<T> resolves to GenericRepository<T> for any entity
// type.
builder.Services.AddScoped(typeof(IGenericRepository<>), typeof(GenericRepository<>));
builder.Services.AddScoped<ISubscriptionService, SubscriptionService>();
builder.Services.AddScoped<ServiceSubscriberServices>();
builder.Services.AddScoped<IReportService, ReportService>();
builder.Services.AddScoped<IAdClickReportService, AdClickReportService>();
builder.Services.AddScoped<IAdCompanyService, AdCompanyService>();
builder.Services.AddScoped<ILandingPageService, LandingPageService>();
builder.Services.AddScoped<IMailService, MailService>();
builder.Services.AddHostedService<BackgroundJobsService>();
builder.Services.AddControllersWithViews();

var app = builder.Build();

// The context is scoped, so a scope is needed to resolve it outside a request.
using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the schema only when none exists; an existing schema is left as it is,
    // with no migrations applied.
    scope.ServiceProvider.GetRequiredService<DBcontext>().Database.EnsureCreated();
}

app.UseRouting();
// Authentication must come before authorization so the user is known when access is checked.
app.UseAuthentication();
app.UseAuthorization();
// A bare path opens Users/LogIn.
app.MapControllerRoute(name: "default", pattern: "{controller=Users}/{action=LogIn}/{id?}");

// The scheduler is started and awaited before Run begins serving.
await SchedulerTask.StartAsync();
app.Run();
