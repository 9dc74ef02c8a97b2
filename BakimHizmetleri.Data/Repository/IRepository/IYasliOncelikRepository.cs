/*
 * Assessment queries beyond the generic ones: the current or last assessment and the history of
 * one client, filters by category, score range, date and due state, a text search on Aciklama, and
 * counts, averages and distributions for reporting.
 */
using BakimHizmetleri.Models;

namespace BakimHizmetleri.Data.Repository.IRepository
{
    public interface IYasliOncelikRepository : IGenericRepository<YasliOncelik>
    {
        /// <summary>
        /// The result type here is not nullable, while the service method of the same name returns
        /// a nullable DTO.
        /// </summary>
        Task<YasliOncelik> GetGuncelOncelikByYasliIdAsync(int yasliId);
        Task<IEnumerable<YasliOncelik>> GetOncelikGecmisiByYasliIdAsync(int yasliId);
        Task<IEnumerable<YasliOncelik>> GetByOncelikKategorisiAsync(int oncelikKategorisi);
        Task<IEnumerable<YasliOncelik>> GetByOncelikPuanAraligi(int minPuan, int maxPuan);
        Task<int> GetBuAyDegerlendirmeSayisiAsync();
        Task<IEnumerable<YasliOncelik>> GetBugunkuDegerlendirmelerAsync();
        Task<IEnumerable<YasliOncelik>> GetKritikDurumYaslilarAsync();
        /// <summary>
        /// When callers pass nothing, the bound is 80 here, 30 for the low-score list and 7 for
        /// GetYakinDegerlendirmeGerekenlerAsync.
        /// </summary>
        Task<IEnumerable<YasliOncelik>> GetYuksekOncelikliYaslilarAsync(int minOncelikPuan = 80);
        Task<IEnumerable<YasliOncelik>> GetDusukOncelikliYaslilarAsync(int maxOncelikPuan = 30);
        Task<IEnumerable<YasliOncelik>> GetDegerlendirmesiGecenlerAsync();
        Task<IEnumerable<YasliOncelik>> GetYakinDegerlendirmeGerekenlerAsync(int gunSayisi = 7);
        /// <summary>
        /// Category counts are keyed by the int category; the score distribution is keyed by
        /// string.
        /// </summary>
        Task<Dictionary<int, int>> GetOncelikKategorisiIstatistikleriAsync();
        Task<Dictionary<string, int>> GetOncelikPuanDagilimiAsync();
        Task<double> GetOrtalamaOncelikPuaniAsync();
        Task<int> GetToplamDegerlendirmeSayisiAsync();
        Task<double> GetOrtalamaOncelikPuaniByKategoriAsync(int kategoriId);
        Task<YasliOncelik> GetSonDegerlendirmeAsync(int yasliId);
        Task<IEnumerable<YasliOncelik>> GetGecmisOncelikDegisiklikleriAsync(int yasliId, int kayitSayisi = 10);
        Task<bool> OncelikGuncellemeBekliyorMuAsync(int yasliId);
        Task<IEnumerable<YasliOncelik>> SearchByAciklamaAsync(string searchTerm);
    }
}
