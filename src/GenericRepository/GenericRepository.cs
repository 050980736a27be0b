/*
 * Generic repository over one DbSet of the shared context. GetAll builds filter, eager loads,
 * ordering and paging into one query that runs only at ToList. Insert and Update only stage
 * changes in the context until Save writes them.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace CustomerSubscriptionDashBoard.GenericRepository
{
    public class GenericRepository<T> : IGenericRepository<T> where T : class
    {
        /// <summary>
        /// The context is scoped, so every repository resolved in the same request shares it, and
        /// one Save commits all their staged changes together.
        /// </summary>
        private readonly DBcontext _context;
        private readonly DbSet<T> _set;

        public GenericRepository(DBcontext context)
        {
            _context = context;
            _set = context.Set<T>();
        }

        /// <summary>
        /// Rows matching filter, with the named navigations loaded; when pageSize is given, the
        /// page numbered from 1.
        /// </summary>
        public ActionResult<IEnumerable<T>> GetAll(Expression<Func<T, bool>>? filter = null,
            Func<IQueryable<T>, IOrderedQueryable<T>>? orderBy = null,
            string[]? includes = null, int? pageSize = null, int pageNumber = 1)
        {
            IQueryable<T> query = _set;
            if (filter != null)
            {
                query = query.Where(filter);
            }
            // A null includes array loads no navigations; each string names a navigation path.
            foreach (var include in includes ?? [])
            {
                query = query.Include(include);
            }
            if (orderBy != null)
            {
                query = orderBy(query);
            }
            if (pageSize != null)
            {
                // Pages count from 1: pageSize 10 and pageNumber 3 skip 20 rows and take 10.
                // Without orderBy, the rows in a page follow whatever order the database returns.
                query = query.Skip((pageNumber - 1) * pageSize.Value).Take(pageSize.Value);
            }
            return query.ToList();
        }

        public T? GetById(object id)
        {
            // Find returns an entity the context already tracks without querying, otherwise looks
            // it up by primary key; null when nothing matches.
            return _set.Find(id);
        }

        public void Insert(T entity)
        {
            _set.Add(entity);
        }

        public void Update(T entity)
        {
            _set.Update(entity);
        }

        public void Save()
        {
            _context.SaveChanges();
        }
    }
}
