/*
 * Recounts the ad clicks of one date for every service and ad company pair, stores one report row
 * per pair, and serves the stored rows back for a day. CalculateReport walks the services and
 * InsertTotalByCompany walks the companies. GetTotalByDate runs the counts, and UpdateEntity
 * inserts or overwrites the row keyed by date, service and company, saving it before the next pair
 * is counted.
 */
using CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.GenericRepository;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations.Schema;
using System.Threading.Tasks;

namespace CustomerSubscriptionDashBoard.Services
{
    public class AdClickReportService : IAdClickReportService
    {
        private readonly IGenericRepository<AdClickReport> _Repo;
        private readonly IGenericRepository<AdCompanyClick> _RepoClick;
        private readonly IGenericRepository<AdCompany> _RepoCompany;
        private readonly IGenericRepository<Service> _RepoSer;
        public AdClickReportService(IGenericRepository<AdClickReport> Repo
            , IGenericRepository<AdCompanyClick> RepoClick
            , IGenericRepository<AdCompany> RepoCompany
            , IGenericRepository<Service> RepoService)
        {
            _Repo = Repo;
            this._RepoClick = RepoClick;
            this._RepoCompany = RepoCompany;
            this._RepoSer = RepoService;
        }

        public async Task CalculateReport(DateTime date)
        {
            // Each service gets a full pass over all companies, so 3 services and 4 companies give
            // 12 count-and-save rounds, including pairs whose counts are all zero.
            var Services = _RepoSer.GetAll().Value.ToList();
            foreach (var service in Services)
            {
                await InsertTotalByCompany(service, date);
            }
        }
        private async Task InsertTotalByCompany(Service service,DateTime date)
        {
            // The company list is read again for every service.
            var AdCompanys =  _RepoCompany.GetAll().Value.ToList();
            foreach (var company in AdCompanys)
            {
                TotalAdClickDTO totalAdClickDTO = GetTotalByDate(date,service,company);
                var report = totalAdClickDTO.GetReport(service.Id,company.Id);
                 UpdateEntity(report);
            }
        }

        private TotalAdClickDTO GetTotalByDate(DateTime date, Service service, AdCompany company)
        {
            TotalAdClickDTO totalAdClickDTO = new TotalAdClickDTO();
            totalAdClickDTO.serviceName = service.Name;
            totalAdClickDTO.companyName = company.Name;
            // Dates match by the stored Day, Month and Year fields, so the time of day in date
            // plays no part; this total counts clicks of every status.
            totalAdClickDTO.totalDayClick = _RepoClick.GetAll(c => c.Day == date.Day && c.Month == date.Month && c.Year == date.Year && c.serviceId == service.Id && c.AdCompanyId == company.Id).Value.Count();
            // Status is compared for equality, so a click counts as confirmed only while it is
            // Confirm; once it becomes Done it moves to the conversion totals instead.
            totalAdClickDTO.totalDayConfirm = _RepoClick.GetAll(c => c.Day == date.Day && c.Month == date.Month && c.Year == date.Year && c.serviceId == service.Id && c.AdCompanyId == company.Id&&c.Status==ClickStatus.Confirm).Value.Count();
            totalAdClickDTO.totalDayConversions = _RepoClick.GetAll(c => c.Day==date.Day&&c.Month==date.Month&&c.Year==date.Year && c.serviceId==service.Id && c.AdCompanyId == company.Id&&c.Status==ClickStatus.Done).Value.Count();
            // For 15 March this counts every Done click of that March and year for the pair,
            // whichever day it fell on.
            totalAdClickDTO.clickConversionByMonth = _RepoClick.GetAll(c => c.Month == date.Month && c.Year == date.Year && c.serviceId == service.Id && c.AdCompanyId == company.Id && c.Status == ClickStatus.Done).Value.Count();
            totalAdClickDTO.date= date;
            return totalAdClickDTO;
        }

        private void UpdateEntity(AdClickReport report)
        {
            // The first row matching the date and pair is taken; when none exists the new report
            // is inserted as is.
            var find = _Repo.GetAll(r => r.Day == report.Day && r.Month == report.Month && r.Year == report.Year && r.ServiceId == report.ServiceId&&r.AdCompanyId==report.AdCompanyId).Value.FirstOrDefault();
            if (find==null)
            {
                _Repo.Insert(report);
                _Repo.Save();
                return;
            }
            // The date, the three daily totals and the month-to-date conversions are copied over.
            find.UpdateDate=report.UpdateDate;
            find.TotalClick = report.TotalClick;
            find.TotalConversion = report.TotalConversion;
            find.TotalConfirm = report.TotalConfirm;
            find.ClickConversionByMonth = report.ClickConversionByMonth;
            _Repo.Update(find);
            _Repo.Save();
        }

        public async Task<List<TotalAdClickDTO>> GetReports(DateTime day)
        {
            // AdCompany and Service are passed as the related data to load with each row.
            var ent = _Repo.GetAll(t=>t.Day==day.Day && t.Month == day.Month && t.Year == day.Year,null, new string[] { "AdCompany", "Service" }).Value.ToList();
            // Highest daily conversions come first; rows with equal counts keep the order the
            // repository returned.
            return ent.Select(e => TotalAdClickDTO.GetTotal(e, day)).OrderByDescending(e=>e.totalDayConversions).ToList();
        }
    }
}
