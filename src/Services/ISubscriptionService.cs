/*
 * Contract for recording subscription logs and reading subscriber figures. It covers a paged
 * subscriber list per service, totals for every service, total charging days, and one service's
 * subscribers and unsubscribers on a given date.
 */
using CustomerSubscriptionDashBoard.DTOs.LogDTOs;
using CustomerSubscriptionDashBoard.Models;

namespace CustomerSubscriptionDashBoard.Services
{
    public interface ISubscriptionService
    {
        public Task createLog(CreateLogDTO logDTO);

        public Task<ServicesSubscribeWithTotalsModel> SubscribersList(Guid id, int pageNumber);

        public Task<List<ServicesSubscribeWithTotalsModel>> TotalServicesSubscribers();

        public Task<double> TotalChargingDays();


        public Task<ServicesSubscribeWithTotalsModel> ServiceSubscribersInfoByDate(Guid id, DateTime date);
        public Task<ServicesUnSubscribersModel> ServiceUnSubscribersInfoByDate(Guid id, DateTime date);
    }
}
