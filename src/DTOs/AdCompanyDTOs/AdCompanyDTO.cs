/*
 * Carries an ad company both ways. GetDTO reads an AdCompany into this shape, and GetEntity writes
 * the editable fields back onto an entity the caller already holds.
 */
using CustomerSubscriptionDashBoard.Entities;

namespace CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs
{
    public class AdCompanyDTO
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public List<string> paramaters { get; set; }
        public string callBackUrl { get; set; }

        /// <summary>
        /// The null check returns null even though the parameter is not declared nullable. Params
        /// is passed through as the same list, and a null list stays null.
        /// </summary>
        public static AdCompanyDTO? GetDTO(AdCompany entity) {
            if (entity != null)
            {
                return new AdCompanyDTO
                {
                    id = entity.Id,
                    name = entity.Name,
                    description = entity.Description,
                    callBackUrl = entity.CallBackUrl,
                    paramaters = entity.Params
                };
            }
            return null;
        }

        /// <summary>
        /// Overwrites only Name, Description, Params and CallBackUrl on the given entity and
        /// returns that same instance. Id and CreateDate keep their values, so this suits updating
        /// a loaded record.
        /// </summary>
        public AdCompany GetEntity(AdCompany entity) 
        {
            entity.Name= name;
            entity.Description= description;
            entity.Params = paramaters;
            entity.CallBackUrl = callBackUrl;
            return entity; 
        }

    }
}
