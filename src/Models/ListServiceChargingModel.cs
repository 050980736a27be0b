/*
 * Groups the charging records to be shown for a single date into one view model.
 */
using CustomerSubscriptionDashBoard.DTOs.ChargingDTOs;

namespace CustomerSubscriptionDashBoard.Models
{
    public class ListServiceChargingModel
    {
        public DateTime date { get; set; }
        public List<ChargingDTO> ServiceChargingDTOs { get; set; }
    }
}
