/*
 * Contract for calculating notification report totals for a date and fetching the totals for a
 * day.
 */
using CustomerSubscriptionDashBoard.DTOs;

namespace CustomerSubscriptionDashBoard.Services
{
    public interface IReportService
    {
        public Task CalculateReport(DateTime date);

        public Task<List<NotifyTotalDTO>> GetReports(DateTime day);
    }
}
