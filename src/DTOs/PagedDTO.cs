namespace CustomerSubscriptionDashBoard.DTOs
{
    /// <summary>
    /// SearchResultCount is kept apart from entities.Count.
    /// </summary>
    public class PagedDTO<TEntity>
    {
        public List<TEntity> entities {  get; set; }
        public int SearchResultCount { get; set; }
        public int? NextPage { get; set; }
        public int? BackPage { get; set; }
    }
}
