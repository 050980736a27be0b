/*
 * Writes timestamped lines to the file named by LogFile:Path and sends an HTTP GET to a configured
 * URL. startAPI and ChargingAPI follow the same order: a start line, a line with the URL, the GET,
 * then a Done line. Each write opens the file again in append mode, so lines from every run build
 * up in one file.
 */
using Microsoft.Extensions.Configuration;

namespace CustomerSubscriptionDashBoard.Scheduler
{
    public class TaskService
    {
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Each TaskService owns its own HttpClient, and the jobs create one TaskService per run.
        /// </summary>
        HttpClient client = new HttpClient();

        public TaskService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        private void start()
        {

            var Path = _configuration.GetValue<string>("LogFile:Path");
            // Append mode (true) creates the file if it is missing and otherwise adds to its end.
            using (StreamWriter sw = new StreamWriter(Path, true))
            {
                sw.WriteLine(DateTime.Now.ToString() + "  start");
                sw.Close();
            }
        }
        private void log()
        {
            var Path = _configuration.GetValue<string>("LogFile:Path");
            using (StreamWriter sw = new StreamWriter(Path, true))
            {
                sw.WriteLine(DateTime.Now.ToString() + "  Done");
                sw.Close();
            }
        }

        /// <summary>
        /// Monthly refresh: logs start, the URL from LogFile:URL, then done once the answer arrives.
        /// </summary>
        public async Task startAPI()
        {
            start();
            var Url = _configuration.GetValue<string>("LogFile:URL");
            var Path = _configuration.GetValue<string>("LogFile:Path");
            using (StreamWriter sw = new StreamWriter(Path, true))
            {
                sw.WriteLine(DateTime.Now.ToString() + "  "+ Url);
                sw.Close();
            }
            // The status code is not checked, so Done is logged after any response, while a
            // network failure or timeout throws before the Done line.
            await client.GetAsync(Url);

            log();
        }

        public async Task ChargingAPI()
        {
            start();
            // Reads LogFile:ChargingURL in place of LogFile:URL; the remaining steps match
            // startAPI.
            var Url = _configuration.GetValue<string>("LogFile:ChargingURL");
            var Path = _configuration.GetValue<string>("LogFile:Path");
            using (StreamWriter sw = new StreamWriter(Path, true))
            {
                sw.WriteLine(DateTime.Now.ToString() + "  " + Url);
                sw.Close();
            }
            await client.GetAsync(Url);

            log();
        }
    }
}
