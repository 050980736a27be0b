/*
 * Contract for building ad click report totals for a date and reading back the totals for a day.
 */
using CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs;

namespace CustomerSubscriptionDashBoard.Services
{
    public interface IAdClickReportService
    {
        public Task CalculateReport(DateTime date);

        public Task<List<TotalAdClickDTO>> GetReports(DateTime day);
    }
}
