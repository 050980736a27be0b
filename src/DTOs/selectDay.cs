/*
 * Holds the choice of a service and a date: the list of services to pick from, the selected one,
 * an Id string and the chosen date.
 */
using CustomerSubscriptionDashBoard.Entities;
using System.ComponentModel.DataAnnotations;

namespace CustomerSubscriptionDashBoard.DTOs
{
    public class selectDay
    {
        public List<Service> services {  get; set; }
        public Service Selectedservice { get; set; }
        public string Id { get; set; }
        public DateTime date { get; set; }
    }
}
