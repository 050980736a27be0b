/*
 * Stored ad company with a name, optional description and callback URL, and an optional list of
 * parameter names.
 */
namespace CustomerSubscriptionDashBoard.Entities
{
    public class AdCompany
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string? Description { get; set; }
        public string? CallBackUrl { get; set; }
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// Null when created from an empty parameter string.
        /// </summary>
        public List<string>? Params { get; set; }
    }
}
