using Microsoft.Extensions.Hosting;


namespace CustomerSubscriptionDashBoard.Services
{
    public class BackgroundJobsService : IHostedService
    {

        private readonly IServiceScopeFactory scopeFactory;
        private readonly ILogger<BackgroundJobsService> _Logger;
        private Timer timerEveryTenMin;
        private Timer timerEveryNinetyMin;

        public BackgroundJobsService(IServiceScopeFactory scopeFactory, ILogger<BackgroundJobsService> logger)
        {
            this.scopeFactory = scopeFactory;
            this._Logger = logger;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {

            // Both timers fire once straight away at startup and then repeat. One runs every 10
            // minutes and the other every 90 minutes.
            timerEveryTenMin = new Timer(refershDayTotal, null, TimeSpan.Zero, TimeSpan.FromMinutes(10));
            timerEveryNinetyMin = new Timer(refershHourTotal, null, TimeSpan.Zero, TimeSpan.FromMinutes(90));
            return Task.CompletedTask;
        }
        /// <summary>
        /// This is async void because it is a timer callback, so an exception thrown here is not
        /// observed by any caller.
        /// </summary>
        public async void refershDayTotal(object state)
        {
            // Each service is resolved from its own scope, so each job works with its own
            // instances.
            using var scope = scopeFactory.CreateScope();
            using var scope2 = scopeFactory.CreateScope();
            using var scope3 = scopeFactory.CreateScope();
            //Services excecuted
            var reportService = scope.ServiceProvider.GetRequiredService<IReportService>();
            var reportClickService = scope3.ServiceProvider.GetRequiredService<IAdClickReportService>();
            // The subscription report runs first, then the click report, and the landing page
            // check comes last. Each step starts only after the one before it has finished.
            await reportService.CaluclateReport(DateTime.Now);
            await reportClickService.CaluclateReport(DateTime.Now);
            var landingService = scope2.ServiceProvider.GetRequiredService<ILandingPageService>();
            await landingService.CheckLandingPage();
        }
        public async void refershHourTotal(object state)
        {
            using var scope = scopeFactory.CreateScope();
            var landingService = scope.ServiceProvider.GetRequiredService<ILandingPageService>();
            await landingService.SendEmailDownPages();
        }
        public Task StopAsync(CancellationToken cancellationToken)
        {

            // This stops any further timer callbacks from firing. A callback that is already
            // running is not waited for.
            timerEveryTenMin?.Change(Timeout.Infinite, 0);
            timerEveryNinetyMin?.Change(Timeout.Infinite, 0);

            return Task.CompletedTask;
        }
    }
    public class BackgroundWorkerService : IHostedService
    {
        public Task StartAsync(CancellationToken cancellationToken)
        {
            // This loop blocks startup for as long as the local hour is 12 or later. It only exits
            // once the hour reads below 12.
            while (DateTime.Now.Hour >= 12)
            {
                Console.WriteLine("Time now is more than  12  Time = " + DateTime.Now.TimeOfDay);
            }
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {

            return Task.CompletedTask;
        }

    }
}
