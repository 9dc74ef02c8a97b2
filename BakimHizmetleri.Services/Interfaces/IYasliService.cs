/*
 * Client operations in DTO form: a list with each client's Kategori, one client with details,
 * create, update and delete, search, and counts by YasamDurumu, by HareketDurumu and overall.
 */
using BakimHizmetleri.Models.DTOS.YasliDto;

namespace BakimHizmetleri.Services.Interfaces
{
    public interface IYasliService
    {
        Task<List<YasliListDto>> GetAllWithKategoriAsync();
        Task<YasliDto> GetByIdWithDetailsAsync(int id);
        Task<YasliDto> CreateAsync(YasliCreateDto dto);
        Task<YasliDto> UpdateAsync(int id, YasliUpdateDto dto);
        Task<bool> DeleteAsync(int id);
        Task<List<YasliListDto>> SearchAsync(string searchTerm);
        Task<Dictionary<string, int>> GetYasamDurumuIstatistikleriAsync();
        Task<Dictionary<string, int>> GetHareketDurumuIstatistikleriAsync();
        Task<YasliIstatistikDto> GetGenelIstatistiklerAsync();
    }
}
