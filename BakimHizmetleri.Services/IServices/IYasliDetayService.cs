/*
 * Client-detail operations in DTO form. Reads, creates and updates all return YasliDetayUpdateDto,
 * so every result carries the record's ID.
 */
using BakimHizmetleri.Models.DTOS.YasliDetayDto;

namespace BakimHizmetleri.Services.IServices
{
    public interface IYasliDetayService
    {
        Task<YasliDetayUpdateDto?> GetByIdAsync(int id);
        /// <summary>
        /// Looks up by client id; the one-to-one rule lets at most one record match.
        /// </summary>
        Task<YasliDetayUpdateDto?> GetByYasliIdAsync(int yasliId);
        Task<YasliDetayUpdateDto> CreateAsync(YasliDetayCreateDto dto);
        Task<YasliDetayUpdateDto> UpdateAsync(int id, YasliDetayUpdateDto dto);
        Task<bool> DeleteAsync(int id);
        /// <summary>
        /// The filters mirror IYasliDetayRepository but return lists instead of sequences.
        /// </summary>
        Task<List<YasliDetayUpdateDto>> GetByHastalikAsync(string hastalikTuru);
        Task<List<YasliDetayUpdateDto>> GetByBeyinFonksiyonDurumuAsync(string beyinFonksiyonDurumu);
        Task<List<YasliDetayUpdateDto>> GetByBeslenmeDurumuAsync(string beslenmeDurumu);
        Task<List<YasliDetayUpdateDto>> GetByEngellilikDurumuAsync(bool engellilikRaporuVar);
        Task<List<YasliDetayUpdateDto>> GetByEngellilikOraniAsync(int minOran, int maxOran);
        Task<Dictionary<string, int>> GetBeyinFonksiyonIstatistikleriAsync();
        Task<Dictionary<string, int>> GetBeslenmeDurumuIstatistikleriAsync();
        Task<Dictionary<string, int>> GetHastalikIstatistikleriAsync();
    }
}
