/*
 * Client queries beyond the generic ones: active clients, all clients with details, lookup by TC
 * number, filters by HareketDurumu, YasamDurumu and an age range, registrations within a number of
 * days (30 by default), a text search, and counts per HareketDurumu and YasamDurumu.
 */
using BakimHizmetleri.Models;

namespace BakimHizmetleri.Data.Repository.IRepository
{
    public interface IYasliRepository : IGenericRepository<Yasli>
    {
        Task<IEnumerable<Yasli>> GetAktifYaslilar();
        Task<IEnumerable<Yasli>> GetAllWithDetailsAsync();
        Task<IEnumerable<Yasli>> GetByHareketDurumuAsync(string hareketDurumu);
        Task<Yasli?> GetByTCKimlikNoAsync(string tcKimlikNo);
        Task<IEnumerable<Yasli>> GetByYasAraligi(int minYas, int maxYas);
        Task<IEnumerable<Yasli>> GetByYasamDurumuAsync(string yasamDurumu);
        Task<Dictionary<string, int>> GetHareketDurumuIstatistikleriAsync();
        Task<Dictionary<string, int>> GetYasamDurumuIstatistikleriAsync();
        Task<IEnumerable<Yasli>> GetYeniKayitlarAsync(int gunSayisi = 30);
        Task<IEnumerable<Yasli>> SearchAsync(string searchTerm);
    }
}
