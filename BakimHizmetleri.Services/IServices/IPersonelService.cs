/*
 * Staff operations behind PersonelController: reads that return DTOs, create, update and delete,
 * password change, reset and reset confirmation, login with the caller's IP, first-login setup,
 * uniqueness checks for email, TC number and SicilNo, and the lists of Unvan, region and Vardiya
 * values.
 */
using BakimHizmetleri.Models.DTOS.PersonelDto;

namespace BakimHizmetleri.Services.IServices
{
    public interface IPersonelService
    {
        Task<List<PersonelListDto>> GetAllAsync();
        Task<List<PersonelListDto>> GetAllWithFilterAsync(PersonelFilterDto filter);
        /// <summary>
        /// The single-record lookups have nullable results, which the controller passes to Ok
        /// unchanged.
        /// </summary>
        Task<PersonelDto?> GetByIdAsync(int id);
        Task<PersonelDto?> GetByEmailAsync(string email);
        Task<PersonelDto?> GetByTCKimlikAsync(string tcKimlik);
        Task<PersonelIstatistikDto> GetIstatistiklerAsync();
        Task<bool> CreateAsync(PersonelCreateDto createDto);
        Task<bool> UpdateAsync(int id, PersonelUpdateDto updateDto);
        Task<bool> DeleteAsync(int id);
        Task<bool> SifreGuncelleAsync(PersonelSifreGuncelleDto sifreDto);
        Task<bool> SifreSifirlaAsync(string email);
        Task<bool> SifreSifirlaOnayAsync(PersonelSifreSifirlaOnayDto onayDto);
        /// <summary>
        /// The controller treats an InvalidOperationException from this call as its own kind of
        /// refusal, separate from a false result.
        /// </summary>
        Task<bool> LoginAsync(PersonelLoginDto loginDto, string ipAddress);
        Task<bool> EmailExistsAsync(string email, int? excludeId = null);
        Task<bool> TCKimlikExistsAsync(string tcKimlik, int? excludeId = null);
        Task<bool> SicilNoExistsAsync(string sicilNo, int? excludeId = null);
        Task<List<string>> GetUnvanlarAsync();
        Task<List<string>> GetCalismaBolgeleriAsync();
        Task<List<string>> GetVardiyalarAsync();
        Task<bool> FirstLoginAsync(PersonelFirstLoginDto firstLoginDto);
    }
}
