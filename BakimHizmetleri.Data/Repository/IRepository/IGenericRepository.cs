/*
 * Contract for the generic repository: lookups by int key or predicate, full reads, and add,
 * update and delete, each returning a task.
 */
using System.Linq.Expressions;

namespace BakimHizmetleri.Data.Repository.IRepository
{
    public interface IGenericRepository<T> where T : class
    {
        Task<T?> GetByIdAsync(int id);
        Task<IEnumerable<T>> GetAllAsync();
        Task AddAsync(T entity);
        Task UpdateAsync(T entity);
        Task DeleteAsync(T entity);
        Task DeleteByIdAsync(int id);
        Task<T?> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate);
    }
}
