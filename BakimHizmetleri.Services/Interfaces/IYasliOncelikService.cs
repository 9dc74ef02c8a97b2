/*
 * Assessment operations in DTO form: listing, a client's current assessment (nullable), create and
 * update, a shortcut that records a new assessment from a score, a category and optional text, and
 * a computation that returns OncelikHesaplamaDto.
 */
using BakimHizmetleri.Models.DTOS.YasliOncelikDto;

namespace BakimHizmetleri.Services.Interfaces
{
    public interface IYasliOncelikService
    {
        Task<List<YasliOncelikDto>> GetAllAsync();
        Task<YasliOncelikDto?> GetGuncelOncelikByYasliIdAsync(int yasliId);
        Task<YasliOncelikDto> CreateAsync(CreateYasliOncelikDto dto);
        Task<YasliOncelikDto> UpdateAsync(int id, UpdateYasliOncelikDto dto);
        Task<YasliOncelikDto> YeniDegerlendirmeOlusturAsync(int yasliId, int oncelikPuan, int oncelikKategorisi, string aciklama = null);
        Task<OncelikHesaplamaDto> YasliOncelikHesaplama(int yasliId);
    }
}
