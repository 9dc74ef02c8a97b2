/*
 * Holds the four repositories on one shared database context, so changes made through any of them
 * are saved or committed together. For transactional work, BeginTransactionAsync must be called
 * first, followed by either CommitTransactionAsync or RollbackTransactionAsync.
 */
using BakimHizmetleri.Data.Repository.IRepository;
using Microsoft.EntityFrameworkCore.Storage;

namespace BakimHizmetleri.Data.Repository
{
    public class UnitOfWork : IUnitOfWork
    {
        private readonly ApplicationDbContext _context;
        /// <summary>
        /// Holds the transaction opened by BeginTransactionAsync and is null until then. Calling
        /// commit or rollback before beginning a transaction throws.
        /// </summary>
        private IDbContextTransaction? _transaction;

        public UnitOfWork(ApplicationDbContext context)
        {
            _context = context;

            // Repository'leri başlat
            Yasli = new YasliRepository(_context);
            YasliDetay = new YasliDetayRepository(_context);
            YasliOncelik = new BakimHizmetleri.Repositories.Implementations.YasliOncelikRepository(_context);
            Personel = new PersonelRepository(_context);
        }

        public IYasliRepository Yasli { get; private set; }
        public IYasliDetayRepository YasliDetay { get; private set; }
        public IYasliOncelikRepository YasliOncelik { get; private set; }
        public IPersonelRepository Personel { get; private set; }

        public async Task BeginTransactionAsync()
        {
            _transaction = await _context.Database.BeginTransactionAsync();
        }

        /// <summary>
        /// Pending changes are saved inside the open transaction before it commits. The finally
        /// block disposes the transaction even if the save or the commit throws.
        /// </summary>
        public async Task CommitTransactionAsync()
        {
            try
            {
                await _context.SaveChangesAsync();
                await _transaction!.CommitAsync();
            }
            finally
            {
                await _transaction!.DisposeAsync();
            }
        }

        public async Task RollbackTransactionAsync()
        {
            await _transaction!.RollbackAsync();
            await _transaction.DisposeAsync();
        }

        public async Task<int> SaveAsync()
        {
            return await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Disposes the context passed in through the constructor.
        /// </summary>
        void IDisposable.Dispose()
        {
            _context?.Dispose();
            _transaction?.Dispose();
        }
    }
}
