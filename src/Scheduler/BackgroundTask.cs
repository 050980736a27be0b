/*
 * A Quartz job that, each time it fires, reads appsettings.json afresh and runs
 * TaskService.startAPI to log and call the configured URL.
 */
using Microsoft.Extensions.Configuration;
using Quartz;

namespace CustomerSubscriptionDashBoard.Scheduler
{
    public class BackgroundTask : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {   
            // Task.Run unwraps the inner task, so the job completes only after startAPI has
            // finished or failed.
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
            TaskService taskService = new TaskService(Configuration);
            return taskService.startAPI();
        }
    }
}
