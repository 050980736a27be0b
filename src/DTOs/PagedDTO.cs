namespace CustomerSubscriptionDashBoard.DTOs
{
    /// <summary>
    /// IEntity is a plain type parameter. SearchResultCount is kept apart from entities.Count.
    /// </summary>
    public class PagedDTO<IEntity>
    {
        public List<IEntity> entities {  get; set; }
        public int SearchResultCount { get; set; }
        public int? NextPage { get; set; }
        public int? BackPage { get; set; }
    }
}
