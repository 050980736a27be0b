/*
 * Builds and serves daily subscription figures for services whose company is Renravel.
 * CalculateReport counts each service's notification rows for a day through GetTotalByDate. It
 * turns each total into a report row and upserts it with UpdateEntity, giving one row per service
 * and calendar day. GetReports reads those stored rows back and adds month and year sums computed
 * from them. When the day has no rows yet, it runs the calculation instead.
 */
using CustomerSubscriptionDashBoard.DTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.GenericRepository;
using CustomerSubscriptionDashBoard.Models;
using System;

namespace CustomerSubscriptionDashBoard.Services
{
    public class ReportService : IReportService
    {

        /// <summary>
        /// Stored daily rows keyed by Day, Month, Year and ServiceId; month and year totals are
        /// sums over these.
        /// </summary>
        private readonly IGenericRepository<RenravelServiceReport> _Repo;
        /// <summary>
        /// Raw notification rows, each stamped with the Day, Month and Year it belongs to.
        /// </summary>
        private readonly IGenericRepository<RenravelPushNotifyModel> _RepoNotify;
        private readonly IGenericRepository<Service> _RepoSer;

        public ReportService(IGenericRepository<RenravelServiceReport> Repo, IGenericRepository<RenravelPushNotifyModel> RepoNotify, IGenericRepository<Service> RepoService)
        {
            _Repo = Repo;
            _RepoNotify = RepoNotify;
            _RepoSer = RepoService;
        }
        /// <summary>
        /// Recomputes the stored daily report of every Renravel service for the given date.
        /// </summary>
        public async Task CalculateReport(DateTime date)
        {
            // Only ids are kept here; GetTotalByDate reloads the full service for each id.
            var services = _RepoSer.GetAll(s => s.company == telecomCompany.Renravel).Value.Select(s=>s.Id).ToList();
            foreach (var serviceId in services)
            {
                var total= GetTotalByDate(date, serviceId);
                var report =total.GetReport();
                
                UpdateEntity(report);
            }

        }

        

        /// <summary>
        /// Upserts by day and service. An existing row has its totals and UpdateDate overwritten;
        /// otherwise the new row is inserted. Recomputing a day therefore replaces its figures
        /// instead of duplicating them.
        /// </summary>
        private void UpdateEntity(RenravelServiceReport report)
        {
            RenravelServiceReport? EntityReport =_Repo.GetAll(r=>r.Day==report.Day&&r.Month==report.Month&&r.Year==report.Year&&r.ServiceId==report.ServiceId).Value.FirstOrDefault();
            if (EntityReport == null)
            {
                _Repo.Insert(report);
                _Repo.Save();
                return;
            }
            EntityReport.UpdateDate= report.UpdateDate;
            EntityReport.TotalUnsub = report.TotalUnsub;
            EntityReport.TotalNew = report.TotalNew;
            EntityReport.Total = report.Total;
            EntityReport.TotalAmount = report.TotalAmount;
            _Repo.Update(EntityReport);
            _Repo.Save();

        }

        /// <summary>
        /// Counts a service's notification rows for the date. Rows with status "1" give the day
        /// total and amount, and those whose sub_date is the same date also count as new. Rows
        /// flagged unsubscription are counted whatever their status. For example, statuses 1, 1, 0,
        /// where the 0 is flagged and one 1 subscribed that day, give totalDay 2, totalNew 1,
        /// totalUnsubscription 1.
        /// </summary>
        private NotifyTotalDTO GetTotalByDate(DateTime date , Guid serviceId)
        {
            List<RenravelPushNotifyModel> notifys = _RepoNotify.GetAll(n => n.ServiceId == serviceId && n.Day == date.Day && n.Month == date.Month && n.Year == date.Year).Value.ToList();
            NotifyTotalDTO report = new NotifyTotalDTO()
            {
                service = _RepoSer.GetById(serviceId),
                totalDay = notifys.Where(c => c.status == "1").Count(),
                totalPriceDay = notifys.Where(c => c.status == "1").Sum(c => c.amount).Value,

                totalNew = notifys.Where(c => c.sub_date.Value.Date == date.Date && c.status == "1").Count(),
                totalUnsubscription = notifys.Where(c => c.unsubscription.Value).Count(),
                date = date,
            };
            return report;

        }
        public async Task<List<NotifyTotalDTO>> GetReports(DateTime day)
        {
            

            List<NotifyTotalDTO> reports = new List<NotifyTotalDTO>();
            // A day counts as calculated once any service has a row for it. Otherwise the rows are
            // computed and stored and null is returned, so callers get figures only on a later
            // call.
            if(!_Repo.GetAll(c=>c.Day==day.Day&&c.Month==day.Month&&c.Year == day.Year).Value.Any())
            {
                CalculateReport(day);
                return null;
            }

            var services = _RepoSer.GetAll(s => s.company == telecomCompany.Renravel).Value.ToList();
            foreach (var service in services)
            {
                RenravelServiceReport report = _Repo.GetAll(c => c.Day == day.Day && c.Month == day.Month && c.Year == day.Year&& c.ServiceId==service.Id).Value.FirstOrDefault();
                // A service with no stored row for the day, such as one added since, is left out.
                if (report == null) continue;
                // Month and year figures sum this service's stored daily rows, so days never
                // calculated add nothing; each sum runs its own query.
                NotifyTotalDTO r = new NotifyTotalDTO()
                {
                    service = service,
                    totalDay = report.Total,
                    totalUnsubscription = report.TotalUnsub,
                    totalNew = report.TotalNew,
                    date = day,
                    totalPriceDay = report.TotalAmount,
                    updateDate = report.UpdateDate,
                    totalMonth = _Repo.GetAll(c => c.Month == day.Month && c.Year == day.Year && c.ServiceId == service.Id).Value.Sum(r=>r.Total),
                    totalPriceMonth = _Repo.GetAll(c => c.Month == day.Month && c.Year == day.Year && c.ServiceId == service.Id).Value.Sum(r => r.TotalAmount),
                    totalYear = _Repo.GetAll(c => c.Year == day.Year && c.ServiceId == service.Id).Value.Sum(r => r.Total),
                    totalPriceYear = _Repo.GetAll(c => c.Year == day.Year && c.ServiceId == service.Id).Value.Sum(r => r.TotalAmount),
                };
                reports.Add(r);
            }
            return reports;
        }
    }
}
