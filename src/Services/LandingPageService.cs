/*
 * Polls each stored landing page over HTTP, keeps its up or down state, and alerts a fixed set of
 * five recipients by mail. CheckLandingPage fetches every page and passes the outcome to Update.
 * Update mails a single-page alert only when a page that was up is now down, then saves the new
 * state and appends a log row. SendEmailDownPages is a separate pass that mails one combined list
 * of every page currently marked down. Both paths load pages with their Service so the subject and
 * body can show the service name.
 */
using CustomerSubscriptionDashBoard.DTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.GenericRepository;
using System.Text;

namespace CustomerSubscriptionDashBoard.Services
{
    public class LandingPageService: ILandingPageService
    {
        /// <summary>
        /// Landing pages loaded with their Service; IsActive holds the result of the last check and
        /// LastUpdate its time.
        /// </summary>
        private readonly IGenericRepository<LandingPage> _Repo;
        /// <summary>
        /// Receives one log row per check, up or down, so history is kept even when no alert is
        /// sent.
        /// </summary>
        private readonly IGenericRepository<LandingPageLog> _RepoLog;
        private readonly IMailService mailService;

        /// <summary>
        /// Alert recipients; each of the five gets its own message, sent one after another.
        /// </summary>
        private readonly string gmeEmail = "alerts.one@monitoring.example";
        private readonly string tzaEmail = "alerts.two@monitoring.example";
        private readonly string ash_Email = "alerts.three@monitoring.example";
        private readonly string ashGmail_Email = "alerts.four@monitoring.example";

        private readonly string moga_Email = "alerts.five@monitoring.example";


        /// <summary>
        /// Created with the service instance and used for every page request; it has no base
        /// address.
        /// </summary>
        private HttpClient client= new HttpClient();
        public LandingPageService(IGenericRepository<LandingPage> repo,IGenericRepository<LandingPageLog> repoLog,IMailService MailService)
        {
            _Repo = repo;
            _RepoLog = repoLog;
            mailService = MailService;
        }

        public async Task CheckLandingPage()
        {
            // The third argument includes the Service navigation, which alert subjects and bodies
            // read.
            var pages = _Repo.GetAll(null,null,new string[] {"Service"}).Value.ToList();
            foreach (var page in pages)
            {
                try
                {
                    // A missing URL is passed as an empty string; with no base address the request
                    // throws, and the catch below records the page as down like any other failure.
                    var response = await client.GetAsync(page.URL??"");
                    // Any non-success status, such as 404 or 503, counts as down.
                    if (!response.IsSuccessStatusCode)
                    {
                       await Update(page, false);
                    }else
                        await Update(page, true);
                }
                catch(Exception ex)
                {
                    
                    // Timeouts, name lookup failures and malformed URLs all end here and mark the
                    // page down.
                    await Update(page, false);


                }
            }
        }
        public async Task SendEmailDownPages()
        {
            // Reads stored state only, so it reports what the last check found; when no page is
            // down, no mail is sent.
            var pages =  _Repo.GetAll(p=>p.IsActive==false,null,new string[] {"Service"}).Value.ToList();
            if (pages.Count > 0)
            {

                await SendMail(pages, gmeEmail);
                await SendMail(pages, tzaEmail);
                await SendMail(pages, ash_Email);
                await SendMail(pages, ashGmail_Email);
                await SendMail(pages, moga_Email);


            }
        }

        /// <summary>
        /// Alerts only on the up-to-down change: a page already down stays silent on later failed
        /// checks, and a recovery sends nothing. For example, checks of up, down, down, up send one
        /// round of alerts.
        /// </summary>
        private async Task Update(LandingPage page, bool status)
        {
            if (page.IsActive&& !status)
            {
                await SendMail(page, gmeEmail);
                await SendMail(page, tzaEmail);
                await SendMail(page, ash_Email);
                await SendMail(page, ashGmail_Email);
                await SendMail(page, moga_Email);
            }


            // The alert above is sent before this line, so its 'failed at' time is the LastUpdate
            // of the previous check, not this one.
            page.LastUpdate = DateTime.UtcNow;
            page.IsActive = status;
            _Repo.Update(page);
            // State is saved before the log row, each with its own Save, so if the log insert
            // throws, the new state is already stored.
            _Repo.Save();

            
            LandingPageLog log = new LandingPageLog()
            {
                LandingPageId = page.Id,
                Status = status,
                DateTime = DateTime.UtcNow,
            };
            _RepoLog.Insert(log);
            _RepoLog.Save();
        }

        /// <summary>
        /// Sends one message listing all the given pages.
        /// </summary>
        private async Task SendMail(List<LandingPage> pages,string toEmail)
        {
            MailRequest mail = new MailRequest()
            {
                ToEmail = toEmail,
                Subject = $"List of LANDING PAGE DOWN",
                Body = EmailNotifyBody(pages)
            };
            await mailService.SendEmailAsync(mail);


        }

        /// <summary>
        /// Single-page alert; reads page.Service.Name, so the page must have been loaded with its
        /// Service.
        /// </summary>
        private async Task SendMail(LandingPage page, string toEmail)
        {
            MailRequest mail = new MailRequest()
            {
                ToEmail = toEmail,
                Subject = $"LANDING PAGE {page.Service.Name} IS DOWN RIGHT NOW !!!",
                Body = EmailNotifyBody(page)
            };
            await mailService.SendEmailAsync(mail);


        }

        /// <summary>
        /// Builds an HTML body of centred paragraphs giving the service name, URL and LastUpdate
        /// time, padded with line breaks.
        /// </summary>
        private string EmailNotifyBody(LandingPage page)
        {
            var sb = new StringBuilder();
            sb.Append(@"<p style=""line-height: 1; text-align: center;""> </p>");
            sb.Append(@"<p style=""text-align: center;""><br></p>");
            sb.Append(@"<br>");
            sb.Append($"<p style=\"line-height: 1; text-align: center;\">landing page of service {page.Service.Name}</p>");
            sb.Append($"<p style=\"line-height: 1; text-align: center;\">landing page url {page.URL}</p>");
            sb.Append($"<p style=\"line-height: 1; text-align: center;\">failed at:{page.LastUpdate.ToString()}</p>");
            sb.Append(@"<br>");
            sb.Append(@"<br>");
            sb.Append(@"<br>");
            return sb.ToString();

        }

        /// <summary>
        /// Repeats the single-page block for each page, in list order.
        /// </summary>
        private string EmailNotifyBody(List<LandingPage> pages)
        {
            var sb = new StringBuilder();
            sb.Append(@"<p style=""line-height: 1; text-align: center;""> </p>");
            sb.Append(@"<p style=""text-align: center;""><br></p>");
            foreach (var page in pages)
            {
                sb.Append(@"<br>");
                sb.Append($"<p style=\"line-height: 1; text-align: center;\">landing page of service {page.Service.Name}</p>");
                sb.Append($"<p style=\"line-height: 1; text-align: center;\">landing page url {page.URL}</p>");
                sb.Append($"<p style=\"line-height: 1; text-align: center;\">failed at:{page.LastUpdate.ToString()}</p>");
                sb.Append(@"<br>");
                sb.Append(@"<br>");
                sb.Append(@"<br>");
            }
            return sb.ToString();

        }
    }

}
