using Garrefen.Mobile.Model;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace Garrefen.Mobile.DataAccess
{
    /// <summary>
    /// Generic repository over one GarrefenContext; the entity-specific repositories derive from it
    /// and share the context of the service that made them.
    /// </summary>
    public class EntityRepository<TEntity> : IEntityRepository<TEntity> where TEntity : class, IBaseEntity
    {
        public EntityRepository(GarrefenContext context)
        {
            Context = context;
        }

        protected GarrefenContext Context { get; }

        public IQueryable<TEntity> GetAll()
        {
            return Context.Set<TEntity>();
        }

        public IQueryable<AnyEntity> GetAll<AnyEntity>() where AnyEntity : class, IBaseEntity
        {
            return Context.Set<AnyEntity>();
        }

        public async Task<TEntity> GetAsync<TKey>(TKey id)
        {
            return await Context.Set<TEntity>().FindAsync(id);
        }

        public async Task<bool> AnyAsync(int id)
        {
            return await Context.Set<TEntity>().AnyAsync(x => x.Id == id);
        }

        public async Task AddAsync(TEntity entity)
        {
            await Context.Set<TEntity>().AddAsync(entity);
        }

        /// <summary>
        /// An entity already tracked under the same key takes the new values, so a fresh copy of a
        /// loaded row can be saved over it.
        /// </summary>
        public void Update(TEntity entity)
        {
            var local = Context.Set<TEntity>().Local.FirstOrDefault(x => x.Id == entity.Id);
            if (local != null && local != entity)
            {
                ReplaceLocal(local, entity);
            }
            else
            {
                Context.Set<TEntity>().Update(entity);
            }
        }

        public void Delete(TEntity entity)
        {
            Context.Set<TEntity>().Remove(entity);
        }

        public async Task DeleteAsync<TKey>(TKey id)
        {
            var entity = await GetAsync(id);
            if (entity != null)
            {
                Delete(entity);
            }
        }

        public async Task<int> SaveAsync()
        {
            return await Context.SaveChangesAsync();
        }

        /// <summary>
        /// Copies the scalar values of entity onto the tracked local; navigations are left as they
        /// are.
        /// </summary>
        public void ReplaceLocal<T>(T local, T entity) where T : class
        {
            Context.Entry(local).CurrentValues.SetValues(entity);
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }
}
