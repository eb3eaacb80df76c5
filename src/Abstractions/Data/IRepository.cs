/*
 * Declares an asynchronous repository contract for class entities, with single or batch create and
 * delete.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Abstractions.Data
{
    public interface IRepository<TEntity>
        where TEntity : class
    {
        Task Update(TEntity entity);

        Task Create(TEntity entity);

        Task Create(IEnumerable<TEntity> entities);

        Task Delete(TEntity entity);

        Task Delete(IEnumerable<TEntity> entities);

        /// <summary>
        /// Returns a composable query rather than a materialized list.
        /// </summary>
        IQueryable<TEntity> GetAll();
    }
}
