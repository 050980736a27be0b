/*
 * Runs periodic jobs inside the host. A timer every ten minutes recomputes the report and ad click
 * report totals and then checks the landing pages, and a timer every ninety minutes sends the mail
 * about landing pages that are down. Each callback builds its own service scopes, so scoped
 * services are new per run and disposed at its end, and lastRun is the only state carried between
 * runs.
 */
using Microsoft.Extensions.Hosting;


namespace CustomerSubscriptionDashBoard.Services
{
    public class BackgroundJobsService : IHostedService
    {

        private readonly IServiceScopeFactory scopeFactory;
        private readonly ILogger<BackgroundJobsService> _Logger;
        private Timer timerEveryTenMin;
        private Timer timerEveryNinetyMin;
        /// <summary>
        /// Starting at construction time means the first run after a start does not recompute an
        /// earlier day unless the date has changed since construction.
        /// </summary>
        private DateTime lastRun = DateTime.Now;

        public BackgroundJobsService(IServiceScopeFactory scopeFactory, ILogger<BackgroundJobsService> logger)
        {
            this.scopeFactory = scopeFactory;
            this._Logger = logger;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {

            // Both timers fire at once on start; the timer does not wait for a callback to finish,
            // so a run longer than its period overlaps the next.
            timerEveryTenMin = new Timer(refreshDayTotal, null, TimeSpan.Zero, TimeSpan.FromMinutes(10));
            timerEveryNinetyMin = new Timer(sendEmailDownPages, null, TimeSpan.Zero, TimeSpan.FromMinutes(90));
            return Task.CompletedTask;
        }
        /// <summary>
        /// This is async void because it is a timer callback, and no caller observes what it
        /// throws, so it logs that itself; an exception left to escape would end the process.
        /// </summary>
        public async void refreshDayTotal(object state)
        {
            try
            {
                using var scope = scopeFactory.CreateScope();
                using var scope2 = scopeFactory.CreateScope();
                using var scope3 = scopeFactory.CreateScope();
                //Services excecuted
                var reportService = scope.ServiceProvider.GetRequiredService<IReportService>();
                var reportClickService = scope3.ServiceProvider.GetRequiredService<IAdClickReportService>();
                // The first run of a new day also recomputes the day of the run before it, so what
                // came after that run, in the last minutes before midnight, counts in its day.
                var now = DateTime.Now;
                // Last run at 23:55 on day one and this run at 00:05 on day two: day one is
                // recomputed from lastRun, then day two from now.
                if (lastRun.Date != now.Date)
                {
                    await reportService.CalculateReport(lastRun);
                    await reportClickService.CalculateReport(lastRun);
                }
                // lastRun moves forward before today's totals run, so if they fail the previous
                // day is not redone; if the previous day's own recount fails, lastRun stays and
                // the next run tries again.
                lastRun = now;
                await reportService.CalculateReport(now);
                await reportClickService.CalculateReport(now);
                var landingService = scope2.ServiceProvider.GetRequiredService<ILandingPageService>();
                // The landing page check is reached only when both reports finished without
                // throwing.
                await landingService.CheckLandingPage();
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "The reports and landing page check failed");
            }
        }
        public async void sendEmailDownPages(object state)
        {
            try
            {
                using var scope = scopeFactory.CreateScope();
                var landingService = scope.ServiceProvider.GetRequiredService<ILandingPageService>();
                await landingService.SendEmailDownPages();
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "The mail of the landing pages that are down failed");
            }
        }
        public Task StopAsync(CancellationToken cancellationToken)
        {

            // Future callbacks stop; a callback already running is not waited for.
            timerEveryTenMin?.Change(Timeout.Infinite, 0);
            timerEveryNinetyMin?.Change(Timeout.Infinite, 0);

            return Task.CompletedTask;
        }
    }
    public class BackgroundWorkerService : IHostedService
    {
        public Task StartAsync(CancellationToken cancellationToken)
        {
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
