/*
 * Tests the two Quartz jobs outside the scheduler. Each run points the program's appsettings.json
 * at a temporary log file and at an HttpListener on a free port. The test then checks that the job
 * logs start and its URL, waits for the HTTP answer, and logs Done only after it.
 */
using System.Net;
using System.Net.Sockets;
using CustomerSubscriptionDashBoard.Scheduler;
using Quartz;

namespace CustomerSubscriptionDashBoard.Tests;

[Collection("app")]
public class SchedulerTests
{
    /// <summary>
    /// A new temporary directory per test instance, so log lines from other tests never mix in.
    /// </summary>
    private readonly string log = Path.Combine(Directory.CreateTempSubdirectory().FullName, "tasks.log");

    /// <summary>
    /// Runs a job on settings of its own: it builds its configuration from appsettings.json beside
    /// the program's assembly.
    /// </summary>
    private async Task WithSettings(string url, string chargingUrl, Func<Task> run)
    {
        var settings = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
        var kept = File.ReadAllText(settings);
        // The settings file beside the assembly is overwritten for the run and restored in
        // finally, even when run throws.
        File.WriteAllText(settings, $$"""{ "LogFile": { "Path": "{{log}}", "URL": "{{url}}", "ChargingURL": "{{chargingUrl}}" } }""");
        try
        {
            await run();
        }
        finally
        {
            File.WriteAllText(settings, kept);
        }
    }

    [Fact]
    public async Task Both_jobs_call_their_URL_and_log_done_only_after_its_answer()
    {
        var port = FreePort();
        var url = $"http://127.0.0.1:{port}/SubscriptionLog/CheckUsers";
        var chargingUrl = $"http://127.0.0.1:{port}/SubscriptionLog/CaluclateSubscribers";
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();

        foreach (var (job, called) in new (IJob, string)[] { (new BackgroundTask(), url), (new ChargingBackgroundTask(), chargingUrl) })
        {
            File.Delete(log);
            await WithSettings(url, chargingUrl, async () =>
            {
                // Execute is started without awaiting so the test can hold the request open; the
                // job receives a null context.
                var run = job.Execute(null!);
                var call = await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(10));
                Assert.Equal(called, call.Request.Url!.ToString());
                // While the request is unanswered, the job must still be running and must not have
                // logged Done.
                Assert.False(run.IsCompleted);
                Assert.DoesNotContain("Done", File.ReadAllText(log));
                // Closing the response answers the request and lets the job finish.
                call.Response.Close();
                await run.WaitAsync(TimeSpan.FromSeconds(10));
            });
            var lines = File.ReadAllLines(log);
            Assert.EndsWith("start", lines[0]);
            Assert.EndsWith(called, lines[1]);
            Assert.EndsWith("Done", lines[2]);
        }
    }

    [Fact]
    public async Task ChargingJob_with_unreachable_URL_fails_without_done()
    {
        var chargingUrl = $"http://127.0.0.1:{FreePort()}/SubscriptionLog/CaluclateSubscribers";

        // The port from FreePort has been released, so nothing listens and the call fails with
        // HttpRequestException.
        await WithSettings("", chargingUrl, () => Assert.ThrowsAsync<HttpRequestException>(() => new ChargingBackgroundTask().Execute(null!)));

        Assert.DoesNotContain("Done", File.ReadAllText(log));
    }

    private static int FreePort()
    {
        // Port 0 makes the system pick a free port; disposing the listener releases it for the
        // test to use.
        using var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        return ((IPEndPoint)socket.LocalEndpoint).Port;
    }
}
