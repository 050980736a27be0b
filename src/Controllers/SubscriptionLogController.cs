/*
 * Receives subscription logs and per-service daily charging totals over JSON, and runs maintenance
 * jobs over every Service row. AddTotalCharging is an upsert keyed on service and day, and
 * Calculate reuses it to store each service's current subscriber count as the day's total.
 * CheckServices fetches a phone list and a token from each service's own check-users URL, then
 * posts every phone back with the token. Both jobs append progress lines to the file named by the
 * LogFile:Path setting, opening it afresh for each line.
 */
using CustomerSubscriptionDashBoard.DTOs;
using CustomerSubscriptionDashBoard.DTOs.LogDTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.IdentityModel.Tokens.Jwt;


namespace CustomerSubscriptionDashBoard.Controllers
{
    public class SubscriptionLogController : Controller
    {
        private readonly IHttpContextAccessor httpContextAccessor;
        private readonly ISubscriptionService service;
        private readonly IRenravelService renravelService;
        private readonly DBcontext _context;
        private readonly IConfiguration _configuration;

        readonly HttpClient client;
        public SubscriptionLogController(ISubscriptionService Service, IHttpContextAccessor accessor, DBcontext context, IConfiguration configuration, HttpClient _httpClient)
        {
            client = _httpClient;
            httpContextAccessor = accessor;
            service = Service;
            _context = context;
            _configuration = configuration;
        }
        
        // GET: SubscriptionLogController
        public IActionResult Index()
        {
            return View();
        }
        [HttpPost]
        public async Task<IActionResult> CreatefromAPI([FromBody] CreateLogDTO request)
        {
            // Returns 200 once createLog returns, without inspecting any result.
            service.createLog(request);
            return Ok();
        }

        [HttpPut]
        public async Task<IActionResult> AddTotalCharging([FromBody] ServiceLogDTO request)
        {
            // A missing service id raises a plain Exception, which the default pipeline reports as
            // a server error rather than a 400.
            if (request.serviceId == Guid.Empty)
            {
                throw new Exception("service is required");
            }
            ChargingServiceLog totalChargingModel = request.GetEntity();
            // Rows are matched on ServiceId, Day, Month and Year, so at most one row per service
            // per day is produced through this action. A second call for the same day overwrites
            // TotalCharging and refreshes create_at instead of adding another row.
            ChargingServiceLog? log = await _context.chargingServiceLogs.FirstOrDefaultAsync(log => log.ServiceId == totalChargingModel.ServiceId && log.Month == totalChargingModel.Month && log.Day == totalChargingModel.Day && log.Year == totalChargingModel.Year);
            if (log != null)
            {
                log.create_at = DateTime.Now;
                log.TotalCharging = totalChargingModel.TotalCharging;
                _context.chargingServiceLogs.Update(log);
            }
            else
            {
                _context.Add(totalChargingModel);
            }
            await _context.SaveChangesAsync();
            return Ok();
        }


        [HttpGet]
        public async Task<IActionResult> CheckUsers()
        {
            await CheckServices();
            return Ok();
        }

        private async Task CheckServices()
        {
            List<Service> services = _context.Services.ToList();

            foreach (Service ser in services)
            {
                if (ser.CheckUsersAPI != null && ser.CheckUsersAPI != "")
                {
                    // Failures in these fetches or in JSON parsing are outside the try block, so
                    // they end the whole job instead of being logged for this service.
                    HttpResponseMessage response = await client.GetAsync(ser.CheckUsersAPI ?? "");
                    List<PhoneDTO> phoneList = await response.Content.ReadFromJsonAsync<List<PhoneDTO>>();


                    // The token comes from the same base URL with "/token" appended.
                    HttpResponseMessage tokenResponse = await client.GetAsync(ser.CheckUsersAPI + "/token");
                    string token = await tokenResponse.Content.ReadFromJsonAsync<string>();

                    string logPath = _configuration.GetValue<string>("LogFile:Path");
                    using (StreamWriter writer = new StreamWriter(logPath, append: true))
                    {
                        writer.WriteLine(DateTime.Now.ToString() + " service " + ser.Name + "  start ");
                        writer.Close();
                    }
                    try
                    {
                        // Only failures while posting phones are caught; they are written to the
                        // log and the loop moves on to the next service.
                        await CheckPhones(ser.CheckUsersAPI, token, phoneList);

                    }
                    catch (Exception ex)
                    {
                        using (StreamWriter writer = new StreamWriter(logPath, append: true))
                        {
                            writer.WriteLine(DateTime.Now.ToString() + "  error :  " + ex.Message);
                            writer.Close();
                        }
                    }
                    using (StreamWriter writer = new StreamWriter(logPath, append: true))
                    {
                        writer.WriteLine(DateTime.Now.ToString() + " service " + ser.Name + "   Done");
                        writer.Close();
                    }
                }
            }
        }
        private async Task CheckPhones(string UrlServiceCheckUserApi, string token, List<PhoneDTO> phones)
        {
            foreach (PhoneDTO phone in phones)
            {
                // Every phone carries the same token, fetched once per service.
                phone.token = token;
                // Posts are sent one at a time and their responses are not checked; an exception
                // stops the remaining phones of this service.
                await client.PostAsJsonAsync(UrlServiceCheckUserApi, phone);
            }

        }


        [HttpGet]
        public async Task<ActionResult> CaluclateSubscribers()
        {
            List<Service> services = _context.Services.ToList();
            foreach (Service service in services)
            {
                await Calculate(service);
                // The log line is written after Calculate finishes, so a failure in Calculate
                // leaves no line for that service and stops the loop.
                string logPath = _configuration.GetValue<string>("LogFile:Path");
                using (StreamWriter writer = new StreamWriter(logPath, append: true))
                {
                    writer.WriteLine(DateTime.Now.ToString() + " service Calculate " + service.Name + "  ");
                    writer.Close();
                }

            }
            return Ok();
        }


        private async Task Calculate(Service service)
        {
            // Counts only subscribers flagged IsSubscribed; this count is stored as the service's
            // total charging.
            int CurrentNumbers = _context.ServiceSubscribers.Where(ss => ss.ServiceId == service.Id && ss.IsSubscribed == true).Count();
            ServiceLogDTO LogRequest = new ServiceLogDTO
            {
                totalCharging = CurrentNumbers,
                serviceId = service.Id,
            };
            // Goes through the same upsert as the HTTP endpoint, so running the job twice on a day
            // replaces that day's figure rather than adding to it.
            await AddTotalCharging(LogRequest);

        }
    }
}
