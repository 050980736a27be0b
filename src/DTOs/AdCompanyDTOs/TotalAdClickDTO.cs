/*
 * A per-day ad click summary for one service and ad company. It converts to and from the stored
 * AdClickReport, with GetReport for saving and GetTotal for reading. The name fields are filled
 * only when reading, and updateDate is ignored when writing.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs
{
    public class TotalAdClickDTO
    {
        public DateTime date { get; set; }
        public DateTime? updateDate { get; set; }
        public string companyName { get; set; }
        public string serviceName { get; set; }
        /// <summary>
        /// Copied to and from AdClickReport.ClickConversionByMonth unchanged.
        /// </summary>
        public int clickConversionByMonth { get; set; }
        public int totalDayClick { get; set; }
        public int totalDayConfirm { get; set; }
        public int totalDayConversions { get; set; }

        /// <summary>
        /// Splits date into Day, Month and Year and stamps UpdateDate with the current UTC time.
        /// The service and company ids come from the caller, not from the name fields. companyName,
        /// serviceName and updateDate are not carried over.
        /// </summary>
        public AdClickReport GetReport(Guid serId, Guid compId) 
        {
            return new AdClickReport
            {
                Day = date.Day,
                Month = date.Month,
                Year = date.Year,
                TotalClick = totalDayClick,
                TotalConfirm = totalDayConfirm,
                TotalConversion = totalDayConversions,
                ClickConversionByMonth = clickConversionByMonth,
                UpdateDate = DateTime.UtcNow,
                ServiceId = serId,
                AdCompanyId = compId
            };
        }

        /// <summary>
        /// Returns null for a null report. The date comes from the caller rather than from the
        /// report's Day, Month and Year. Service and AdCompany must both be loaded on the entity,
        /// or the name lookups throw NullReferenceException.
        /// </summary>
        public static TotalAdClickDTO? GetTotal(AdClickReport? entity, DateTime date) 
        {
            if (entity != null)  
            {
                return new TotalAdClickDTO
                {
                    date = date,
                    updateDate = entity.UpdateDate,
                    totalDayClick = entity.TotalClick,
                    totalDayConfirm = entity.TotalConfirm,
                    totalDayConversions = entity.TotalConversion,
                    serviceName = entity.Service!.Name,
                    companyName = entity.AdCompany!.Name,
                    clickConversionByMonth = entity.ClickConversionByMonth
                };
            }
            return null;
        }
    }
}
