/*
 * Queries and checks Personel records through the database context inherited from the generic
 * repository. The single-row lookups return the first row that matches email, TCKimlikNo or
 * SicilNo, or null when there is none. The filtered list builds one query step by step, adding a
 * condition only for each filter value that is set, then projects the rows to list DTOs sorted by
 * Ad and then Soyad. Statistics are worked out in memory after every row is loaded. The existence
 * checks accept an optional id so that an edited record is not counted as its own duplicate.
 */
using BakimHizmetleri.Data.Repository.IRepository;
using BakimHizmetleri.Models;
using BakimHizmetleri.Models.DTOS.PersonelDto;
using BakimHizmetleri.Models.Helpers;
using Microsoft.EntityFrameworkCore;

namespace BakimHizmetleri.Data.Repository
{
    public class PersonelRepository : GenericRepository<Personel>, IPersonelRepository
    {
        public PersonelRepository(ApplicationDbContext context) : base(context)
        {
        }

        public async Task<Personel?> GetByEmailAsync(string email)
        {
            return await _context.Personeller
                .FirstOrDefaultAsync(p => p.Email == email);
        }

        public async Task<Personel?> GetByTCKimlikAsync(string tcKimlik)
        {
            return await _context.Personeller
                .FirstOrDefaultAsync(p => p.TCKimlikNo == tcKimlik);
        }

        public async Task<Personel?> GetBySicilNoAsync(string sicilNo)
        {
            return await _context.Personeller
                .FirstOrDefaultAsync(p => p.SicilNo == sicilNo);
        }

        public async Task<List<PersonelListDto>> GetAllWithFilterAsync(PersonelFilterDto filter)
        {
            // Starting from an IQueryable lets each filter below add a Where clause that is sent
            // to the database as part of one query; nothing is fetched until ToListAsync.
            var query = _context.Personeller.AsQueryable();

            // Arama filtresi
            if (!string.IsNullOrEmpty(filter.SearchTerm))
            {
                // The search term is matched as a substring of five columns, and a match in any
                // one of them keeps the row.
                query = query.Where(p =>
                    p.Ad.Contains(filter.SearchTerm) ||
                    p.Soyad.Contains(filter.SearchTerm) ||
                    p.TCKimlikNo.Contains(filter.SearchTerm) ||
                    p.Email.Contains(filter.SearchTerm) ||
                    p.SicilNo.Contains(filter.SearchTerm));
            }

            // Ünvan filtresi
            if (!string.IsNullOrEmpty(filter.Unvan))
                query = query.Where(p => p.Unvan == filter.Unvan);

            // Bölge filtresi
            if (!string.IsNullOrEmpty(filter.CalismaBolgesi))
                query = query.Where(p => p.CalismaBolgesi == filter.CalismaBolgesi);

            // Vardiya filtresi
            if (!string.IsNullOrEmpty(filter.Vardiya))
                query = query.Where(p => p.Vardiya == filter.Vardiya);

            // Aktif/Pasif filtresi
            if (filter.Aktif.HasValue)
                query = query.Where(p => p.Aktif == filter.Aktif.Value);

            // Yaş filtresi
            if (filter.MinYas.HasValue)
            {
                // A minimum age becomes an upper bound on birth date: with MinYas 18, only staff
                // born on or before this moment minus 18 years are kept.
                var minDate = DateTime.Now.AddYears(-filter.MinYas.Value);
                query = query.Where(p => p.DogumTarihi <= minDate);
            }

            if (filter.MaxYas.HasValue)
            {
                // Maximum age becomes a birth date bound: with MaxYas 40, only staff born after
                // today minus 41 years are kept, so a 40-year-old stays in.
                var maxDate = DateTime.Today.AddYears(-filter.MaxYas.Value - 1);
                query = query.Where(p => p.DogumTarihi > maxDate);
            }

            // Age counts whole years, worked out in memory for each row of the result.
            var result = await query
                .Select(p => new PersonelListDto
                {
                    PersonelId = p.PersonelId,
                    Ad = p.Ad,
                    Soyad = p.Soyad,
                    TCKimlikNo = p.TCKimlikNo,
                    Yas = YasliHelper.YasHesapla(p.DogumTarihi),
                    Cinsiyet = p.Cinsiyet,
                    Telefon = p.Telefon,
                    Email = p.Email,
                    Unvan = p.Unvan,
                    UzmanlikAlani = p.UzmanlikAlani,
                    SicilNo = p.SicilNo,
                    CalismaBolgesi = p.CalismaBolgesi,
                    Vardiya = p.Vardiya,
                    Aktif = p.Aktif,
                    IseBaslamaTarihi = p.IseBaslamaTarihi,
                    KayitTarihi = p.KayitTarihi,
                    SonGirisTarihi = p.SonGirisTarihi
                })
                .OrderBy(p => p.Ad)
                .ThenBy(p => p.Soyad)
                .ToListAsync();
            return result;
        }

        /// <summary>
        /// Loads every staff row into memory and computes all the figures from that list, so the
        /// cost grows with the size of the table.
        /// </summary>
        public async Task<PersonelIstatistikDto> GetIstatistiklerAsync()
        {
            var personeller = await _context.Personeller.ToListAsync();
            // Month and year are both compared because a login in the same month of an earlier
            // year must not count as this month.
            var buAy = DateTime.Now.Month;
            var buYil = DateTime.Now.Year;

            // Only Cinsiyet values "E" and "K" are counted, so rows with any other value appear in
            // the total but in neither gender count. The average age falls back to 0 for an empty
            // table because Average throws on an empty sequence. Staff with a null CalismaBolgesi
            // or Vardiya are grouped under "Belirtilmemiş".
            var istatistik = new PersonelIstatistikDto
            {
                ToplamPersonelSayisi = personeller.Count,
                AktifPersonelSayisi = personeller.Count(p => p.Aktif),
                PasifPersonelSayisi = personeller.Count(p => !p.Aktif),
                ErkekPersonelSayisi = personeller.Count(p => p.Cinsiyet == "E"),
                KadinPersonelSayisi = personeller.Count(p => p.Cinsiyet == "K"),
                BuAyGirisYapanPersonel = personeller.Count(p => p.SonGirisTarihi.HasValue && p.SonGirisTarihi.Value.Month == buAy && p.SonGirisTarihi.Value.Year == buYil),
                OrtalamaYas = personeller.Any() ? personeller.Average(p => YasliHelper.YasHesapla(p.DogumTarihi)) : 0,
                UnvanDagilimi = personeller.GroupBy(p => p.Unvan)
                    .ToDictionary(g => g.Key, g => g.Count()),
                BolgeDagilimi = personeller.GroupBy(p => p.CalismaBolgesi)
                    .ToDictionary(g => g.Key ?? "Belirtilmemiş", g => g.Count()),
                VardiyaDagilimi = personeller.GroupBy(p => p.Vardiya)
                    .ToDictionary(g => g.Key ?? "Belirtilmemiş", g => g.Count())
            };

            return istatistik;
        }
        /// <summary>
        /// When excludeId is given, the row with that PersonelId is ignored. An update can then
        /// keep its own email without being reported as a duplicate.
        /// </summary>
        public async Task<bool> EmailExistsAsync(string email, int? excludeId = null)
        {
            if (excludeId.HasValue)
            {
                return await _context.Personeller
                    .AnyAsync(p => p.Email == email && p.PersonelId != excludeId.Value);
            }
            return await _context.Personeller.AnyAsync(p => p.Email == email);
        }

        public async Task<bool> TCKimlikExistsAsync(string tcKimlik, int? excludeId = null)
        {
            if (excludeId.HasValue)
            {
                return await _context.Personeller
                    .AnyAsync(p => p.TCKimlikNo == tcKimlik && p.PersonelId != excludeId.Value);
            }
            return await _context.Personeller.AnyAsync(p => p.TCKimlikNo == tcKimlik);
        }

        public async Task<bool> SicilNoExistsAsync(string sicilNo, int? excludeId = null)
        {
            // A blank SicilNo returns false without querying, so an empty registry number is never
            // reported as taken.
            if (string.IsNullOrEmpty(sicilNo))
                return false;

            if (excludeId.HasValue)
            {
                return await _context.Personeller
                    .AnyAsync(p => p.SicilNo == sicilNo && p.PersonelId != excludeId.Value);
            }
            return await _context.Personeller.AnyAsync(p => p.SicilNo == sicilNo);
        }

        /// <summary>
        /// Returns only active staff, sorted by Ad and then Soyad. The three methods below use the
        /// same ordering.
        /// </summary>
        public async Task<List<Personel>> GetAktifPersonellerAsync()
        {
            return await _context.Personeller
                .Where(p => p.Aktif)
                .OrderBy(p => p.Ad)
                .ThenBy(p => p.Soyad)
                .ToListAsync();
        }

        /// <summary>
        /// Only active staff are returned; inactive staff in the requested region are left out.
        /// </summary>
        public async Task<List<Personel>> GetPersonellerByBolgeAsync(string bolge)
        {
            return await _context.Personeller
                .Where(p => p.CalismaBolgesi == bolge && p.Aktif)
                .OrderBy(p => p.Ad)
                .ThenBy(p => p.Soyad)
                .ToListAsync();
        }

        public async Task<List<Personel>> GetPersonellerByUnvanAsync(string unvan)
        {
            return await _context.Personeller
                .Where(p => p.Unvan == unvan && p.Aktif)
                .OrderBy(p => p.Ad)
                .ThenBy(p => p.Soyad)
                .ToListAsync();
        }

        public async Task<List<Personel>> GetPersonellerByVardiyaAsync(string vardiya)
        {
            return await _context.Personeller
                .Where(p => p.Vardiya == vardiya && p.Aktif)
                .OrderBy(p => p.Ad)
                .ThenBy(p => p.Soyad)
                .ToListAsync();
        }
    }
}
