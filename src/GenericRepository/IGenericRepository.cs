using Microsoft.AspNetCore.Mvc;
using System.Linq.Expressions;

namespace CustomerSubscriptionDashBoard.GenericRepository
{
    /// <summary>
    /// Reads and writes one entity type; changes reach the database on Save.
    /// </summary>
    public interface IGenericRepository<T> where T : class
    {
        ActionResult<IEnumerable<T>> GetAll(Expression<Func<T, bool>>? filter = null,
            Func<IQueryable<T>, IOrderedQueryable<T>>? orderBy = null,
            string[]? includes = null, int? pageSize = null, int pageNumber = 1);

        T? GetById(object id);

        void Insert(T entity);

        void Update(T entity);

        void Save();
    }
}
