/*
 * Stored service with a name, lifecycle dates, its url, a CheckUsersAPI string and the
 * telecomCompany value it belongs to.
 */
namespace CustomerSubscriptionDashBoard.Entities
{   
    public class Service
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public  DateTime dateLive { get; set; }
        public string url { get; set; }
        public string CheckUsersAPI { get; set; }
        public telecomCompany company { get; set; }
    }
}
