/*
 * Wraps one entity set of the given context with lookups by int key or predicate, full-table reads
 * and change-tracking calls. Subclasses reach the context and the set through the protected
 * fields.
 */
using System.Linq.Expressions;
using BakimHizmetleri.Data.Repository.IRepository;
using Microsoft.EntityFrameworkCore;

namespace BakimHizmetleri.Data.Repository
{
    /// <summary>
    /// Changes are only tracked here; IUnitOfWork.SaveAsync writes them.
    /// </summary>
    public class GenericRepository<T> : IGenericRepository<T> where T : class
    {
        protected readonly ApplicationDbContext _context;
        protected readonly DbSet<T> _dbSet;

        public GenericRepository(ApplicationDbContext context)
        {
            _context = context;
            // Set<T>() needs T to be an entity type in the model; otherwise the set throws when it
            // is first used.
            _dbSet = context.Set<T>();
        }

        public async Task<T?> GetByIdAsync(int id)
        {
            // FindAsync returns an instance already tracked by the context without querying, and
            // it only fits entities whose key is a single int.
            return await _dbSet.FindAsync(id);
        }

        public async Task<IEnumerable<T>> GetAllAsync()
        {
            // Loads every row into memory.
            return await _dbSet.ToListAsync();
        }

        public async Task AddAsync(T entity)
        {
            await _dbSet.AddAsync(entity);
        }

        public Task UpdateAsync(T entity)
        {
            // Update starts tracking the entity as Modified, so the save writes all of its
            // columns, not only the changed ones.
            _dbSet.Update(entity);
            return Task.CompletedTask;
        }

        public Task DeleteAsync(T entity)
        {
            _dbSet.Remove(entity);
            return Task.CompletedTask;
        }

        public async Task DeleteByIdAsync(int id)
        {
            // An unknown id leaves nothing to remove and raises no error.
            var entity = await GetByIdAsync(id);
            if (entity != null)
                _dbSet.Remove(entity);
        }

        public async Task<T?> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate)
        {
            return await _dbSet.FirstOrDefaultAsync(predicate);
        }
    }
}
