using System.Net;
using System.Net.Sockets;
using CustomerSubscriptionDashBoard.Scheduler;

namespace CustomerSubscriptionDashBoard.Tests;

[Collection("app")]
public class SchedulerTests
{
    [Fact]
    public async Task ChargingJob_calls_ChargingURL_and_logs_start_url_done()
    {
        var port = FreePort();
        var url = $"http://127.0.0.1:{port}/SubscriptionLog/CaluclateSubscribers";
        var log = Path.Combine(Directory.CreateTempSubdirectory().FullName, "tasks.log");
        // The job builds its configuration from appsettings.json beside the program's assembly.
        var settings = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
        var kept = File.ReadAllText(settings);
        File.WriteAllText(settings, $$"""{ "LogFile": { "Path": "{{log}}", "URL": "", "ChargingURL": "{{url}}" } }""");
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        try
        {
            await new ChargingBackgroundTask().Execute(null!);
            var call = await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal("/SubscriptionLog/CaluclateSubscribers", call.Request.Url!.AbsolutePath);
            call.Response.Close();
            for (var i = 0; i < 50 && !File.ReadAllText(log).Contains("Done"); i++) await Task.Delay(100);
        }
        finally
        {
            File.WriteAllText(settings, kept);
        }
        var lines = File.ReadAllLines(log);
        Assert.EndsWith("start", lines[0]);
        Assert.EndsWith(url, lines[1]);
        Assert.EndsWith("Done", lines[2]);
    }

    private static int FreePort()
    {
        using var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        return ((IPEndPoint)socket.LocalEndpoint).Port;
    }
}
