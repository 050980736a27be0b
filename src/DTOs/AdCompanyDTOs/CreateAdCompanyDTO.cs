/*
 * Takes the input for a new ad company, with parameters given as a single comma-separated string,
 * and builds the entity to store.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs
{
    public class CreateAdCompanyDTO
    {
        public string name { get; set; }
        public string description { get; set; }
        public string paramaters { get; set; }
        public string callBackUrl { get; set; }

        /// <summary>
        /// CreateDate uses local time. A null or empty paramaters gives a null Params. Otherwise
        /// the string is split on commas with no trimming, so "a, b" gives "a" and " b".
        /// </summary>
        public AdCompany GetEntity()
        {
            return new AdCompany
            {
                Name = name,
                Description = description,
                CreateDate = DateTime.Now,
                Params = paramaters == null || paramaters == "" ? null : paramaters.Split(",").ToList(),
                CallBackUrl = callBackUrl
            };
        }
    }
}
