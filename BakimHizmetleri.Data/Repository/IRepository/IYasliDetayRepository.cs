/*
 * Detail-record queries beyond the generic ones: filters by BeslenmeDurumu, BeyinFonksiyonDurumu,
 * EngellilikRaporuVar, a min–max EngellilikOrani range or a disease type given as text, plus
 * string-keyed counts for BeslenmeDurumu, BeyinFonksiyonDurumu and diseases.
 */
using BakimHizmetleri.Models;

namespace BakimHizmetleri.Data.Repository.IRepository
{
    public interface IYasliDetayRepository : IGenericRepository<YasliDetay>
    {
        Task<IEnumerable<YasliDetay>> GetByBeslenmeDurumuAsync(string beslenmeDurumu);
        Task<Dictionary<string, int>> GetBeslenmeDurumuIstatistikleriAsync();
        Task<IEnumerable<YasliDetay>> GetByBeyinFonksiyonDurumuAsync(string beyinFonksiyonDurumu);
        Task<Dictionary<string, int>> GetBeyinFonksiyonIstatistikleriAsync();
        Task<IEnumerable<YasliDetay>> GetByEngellilikDurumuAsync(bool engellilikRaporuVar);
        Task<IEnumerable<YasliDetay>> GetByEngellilikOraniAsync(int minOran, int maxOran);
        Task<IEnumerable<YasliDetay>> GetByHastalikAsync(string hastalikTuru);
        Task<Dictionary<string, int>> GetHastalikIstatistikleriAsync();
    }
}
