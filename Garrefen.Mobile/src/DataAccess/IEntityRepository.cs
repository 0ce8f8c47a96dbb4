/*
 * Generic repository contract over entities with an integer Id, offering queryable reads, async
 * lookup and add, update and delete, and an async save that returns a count.
 */
using Garrefen.Mobile.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Garrefen.Mobile.DataAccess
{
    public interface IEntityRepository<TEntity> : IDisposable where TEntity : class, IBaseEntity
    {
        IQueryable<TEntity> GetAll();
        /// <summary>
        /// Lets one repository query any other entity type, not just TEntity.
        /// </summary>
        IQueryable<AnyEntity> GetAll<AnyEntity>() where AnyEntity : class, IBaseEntity;
        Task<TEntity> GetAsync<TKey>(TKey id);
        Task<bool> AnyAsync(int id);
        Task AddAsync(TEntity entity);
        void Update(TEntity entity);
        void Delete(TEntity entity);
        Task DeleteAsync<TKey>(TKey id);
        Task<int> SaveAsync();
        void ReplaceLocal<T>(T local, T entity) where T : class;
    }
}
