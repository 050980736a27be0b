/*
 * Holds one service's unsubscriber rows for a selected date, with their total count and nullable
 * next and previous page numbers.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.Models
{
    public class ServicesUnSubscribersModel
    {
        public Service service {get;set;}
        public IEnumerable<ServiceSubscriber> serviceUnSubscribers {get;set;}
        public int total { get; set; }
        public DateTime selectedDate { get; set;}
        public int? NextPage { get; set; }
        public int? BackPage { get; set; }
    }
}
