/*
 * Reads appointments straight from the context rather than through the repositories and returns
 * them as DTOs ordered by date; the interface is declared in the same file.
 */
using BakimHizmetleri.Data.Repository;
using BakimHizmetleri.Models.DTOS.RandevuDto;
using Microsoft.EntityFrameworkCore;

namespace BakimHizmetleri.Services
{
    public interface IRandevuService
    {
        Task<List<RandevuDto>> GetAllAsync(int? yasliId = null, int? personelId = null);
    }

    /// <summary>
    /// Appointments, all of them or those of one client or one staff member, by date.
    /// </summary>
    public class RandevuService : IRandevuService
    {
        private readonly ApplicationDbContext _context;

        public RandevuService(ApplicationDbContext context)
        {
            _context = context;
        }

        public async Task<List<RandevuDto>> GetAllAsync(int? yasliId = null, int? personelId = null)
        {
            // A null argument drops its condition. With no arguments every appointment is
            // returned, with one argument only that client's or staff member's, and with both only
            // those matching both. For example, personelId 5 alone gives every appointment of
            // staff member 5, earliest first.
            return await _context.Randevular
                .Where(r => (yasliId == null || r.YasliId == yasliId) && (personelId == null || r.PersonelId == personelId))
                .OrderBy(r => r.RandevuTarihi)
                .Select(r => new RandevuDto
                {
                    RandevuId = r.RandevuId,
                    PersonelId = r.PersonelId,
                    YasliId = r.YasliId,
                    RandevuTarihi = r.RandevuTarihi,
                    RandevuTuru = r.RandevuTuru,
                    Aciklama = r.Aciklama,
                    Durum = r.Durum,
                    KayitTarihi = r.KayitTarihi,
                    GuncellemeTarihi = r.GuncellemeTarihi
                })
                .ToListAsync();
        }
    }
}
