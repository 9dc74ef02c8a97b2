/*
 * Staff queries beyond the generic ones: lookups by email and TC number, a filtered list and
 * statistics returned as DTOs, three uniqueness checks that each take an optional id, and the
 * active staff as entities.
 */
using BakimHizmetleri.Models;
using BakimHizmetleri.Models.DTOS.PersonelDto;

namespace BakimHizmetleri.Data.Repository.IRepository
{
    public interface IPersonelRepository : IGenericRepository<Personel>
    {
        Task<Personel?> GetByEmailAsync(string email);
        Task<Personel?> GetByTCKimlikAsync(string tcKimlik);
        Task<List<PersonelListDto>> GetAllWithFilterAsync(PersonelFilterDto filter);
        Task<PersonelIstatistikDto> GetIstatistiklerAsync();
        Task<bool> EmailExistsAsync(string email, int? excludeId = null);
        Task<bool> TCKimlikExistsAsync(string tcKimlik, int? excludeId = null);
        Task<bool> SicilNoExistsAsync(string sicilNo, int? excludeId = null);
        Task<List<Personel>> GetAktifPersonellerAsync();
    }
}
