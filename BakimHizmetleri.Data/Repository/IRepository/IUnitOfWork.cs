/*
 * Groups the client, detail, assessment and staff repositories with a save that returns an int,
 * and begin, commit and rollback calls for an explicit transaction.
 */
namespace BakimHizmetleri.Data.Repository.IRepository
{
    public interface IUnitOfWork : IDisposable
    {
        IYasliRepository Yasli { get; }
        IYasliDetayRepository YasliDetay { get; }
        IYasliOncelikRepository YasliOncelik { get; }
        IPersonelRepository Personel { get; }

        Task BeginTransactionAsync();
        Task CommitTransactionAsync();
        Task RollbackTransactionAsync();
        Task<int> SaveAsync();
    }
}
