/*
 * Gathers one service and its subscriber rows with counts of subscribers and unsubscribers,
 * overall and for today, plus charging sums and optional page numbers.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.Models
{
    public class ServicesSubscribeWithTotalsModel
    {
        public Service service { get; set; }
        public IEnumerable<ServiceSubscriber> serviceSubscribers { get; set; }
        public int total { get; set; }
        public int subscribers { get; set; }
        public int todaySubscribers { get; set; }
        public int UnSubscriber { get; set; }
        public int todayUnSubscriber { get; set; }
        public double totalCharging { get; set; }
        public double monthCharging { get; set; }
        /// <summary>
        /// Starts as 0 rather than null, so it reads as zero until it is set, though null can still
        /// be assigned later.
        /// </summary>
        public double? todayCharging { get; set; } = 0;
        public int? NextPage { get; set; }
        public int? BackPage { get; set; }
    }
}
