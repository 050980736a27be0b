/*
 * Registers two Quartz jobs on the default scheduler: BackgroundTask at midnight on the 15th of
 * every month, and ChargingBackgroundTask at 18:00 every day.
 */
using Quartz;
using Quartz.Impl;

namespace CustomerSubscriptionDashBoard.Scheduler
{
    /// <summary>
    /// Starts the default Quartz scheduler and schedules both jobs on their cron expressions.
    /// </summary>
    public class SchedulerTask
    {
        private static readonly string ScheduleCronExpression = "0 0 0 15 * ? *";
        /// <summary>
        /// Quartz cron fields are seconds, minutes, hours, day of month, month, day of week and
        /// year; the ? leaves the day of week unset.
        /// </summary>
        private static readonly string ChargingScheduleCronExpression = "0 0 18 ? * * *";

        public static async Task StartAsync()
        {
            // Any exception from getting, starting or scheduling is caught and ignored, and
            // StartAsync completes normally.
            try
            {
                IScheduler scheduler = await StdSchedulerFactory.GetDefaultScheduler();

                // Start is called only if the shared default scheduler is not yet running, and
                // jobs can be scheduled either way.
                if (!scheduler.IsStarted)
                {
                    await scheduler.Start();
                }
                // The jobs and triggers get generated unique keys, so each call to StartAsync
                // registers another copy of each job.
                await scheduler.ScheduleJob(JobBuilder.Create<BackgroundTask>().Build(),
                    TriggerBuilder.Create().WithCronSchedule(ScheduleCronExpression).Build());
                await scheduler.ScheduleJob(JobBuilder.Create<ChargingBackgroundTask>().Build(),
                    TriggerBuilder.Create().WithCronSchedule(ChargingScheduleCronExpression).Build());
            }
            catch (Exception )
            {
            }
        }
    }
}
