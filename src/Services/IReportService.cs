using CustomerSubscriptionDashBoard.DTOs;

namespace CustomerSubscriptionDashBoard.Services
{
    public interface IReportService
    {
        public Task CaluclateReport(DateTime date);

        public Task<List<NotifyTotalDTO>> GetReports(DateTime day);
    }
}
