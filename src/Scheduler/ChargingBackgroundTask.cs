/*
 * A Quartz job that, each time it fires, reads appsettings.json afresh and runs
 * TaskService.ChargingAPI to log and call the charging URL.
 */
using Microsoft.Extensions.Configuration;
using Quartz;

namespace CustomerSubscriptionDashBoard.Scheduler
{
    public class ChargingBackgroundTask : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            // Because Task.Run unwraps the returned task, Quartz sees the job end only when
            // ChargingAPI completes.
            return Task.Run(() =>
            {
                return logfile(DateTime.Now);
            });
        }

        public Task logfile(DateTime time)
        {
            // Create config builder
            var builder = new ConfigurationBuilder().AddJsonFile("appsettings.json", optional: false);
            // Build the config object
            IConfiguration Configuration = builder.Build();
            // A new TaskService, and with it a new HttpClient, is created on every run.
            TaskService taskService = new TaskService(Configuration);
            return taskService.ChargingAPI();
        }
    }
}
