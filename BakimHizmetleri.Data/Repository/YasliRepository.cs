/*
 * Reads elderly-person records (Yasli) through the EF Core set inherited from GenericRepository,
 * for listing, lookup, filtering, search and simple statistics. Most queries keep only rows whose
 * Aktif flag is true and eager-load YasliDetay and YasliOncelikler, so callers get the related
 * data from the same query. Each method awaits one query and returns fully loaded results, with no
 * state kept between calls. SearchAsync falls back to GetAktifYaslilar when given a blank term,
 * and GetAllWithKategoriAsync is the one method that maps entities to DTOs before returning.
 */
using BakimHizmetleri.Business.Mappings;
using BakimHizmetleri.Data.Repository.IRepository;
using BakimHizmetleri.Models;
using BakimHizmetleri.Models.DTOS.YasliDto;
using Microsoft.EntityFrameworkCore;

namespace BakimHizmetleri.Data.Repository
{
    public class YasliRepository : GenericRepository<Yasli>, IYasliRepository
    {
        public YasliRepository(ApplicationDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns every active record with both related collections loaded, in no particular order
        /// because no OrderBy is applied.
        /// </summary>
        public async Task<IEnumerable<Yasli>> GetAktifYaslilar()
        {
            return await _dbSet
                .Include(y => y.YasliDetay)
                .Include(y => y.YasliOncelikler)
                .Where(y => y.Aktif)
                .ToListAsync(); //  Burada await kullanıyoruz
        }

        /// <summary>
        /// Runs the same query as GetAktifYaslilar, so the two return the same rows with the same
        /// related data.
        /// </summary>
        public async Task<IEnumerable<Yasli>> GetAllWithDetailsAsync()
        {
            return await _dbSet
                .Include(y => y.YasliDetay)
                .Include(y => y.YasliOncelikler)
                .Where(y => y.Aktif)
                .ToListAsync(); //  Burada await kullanıyoruz
        }

        public async Task<List<YasliListDto>> GetAllWithKategoriAsync()
        {
            // Only YasliOncelikler is included here and YasliDetay is not loaded; results are
            // sorted by first name, then by surname.
            var yasliListesi = await _dbSet
                .Include(y => y.YasliOncelikler)
                .Where(y => y.Aktif)
                .OrderBy(y => y.Ad).ThenBy(y => y.Soyad)
                .ToListAsync();

            // The mapping runs in memory on the loaded list, after the database query has
            // finished.
            return yasliListesi.Select(y => y.ToListDtoWithKategori()).ToList();
        }

        /// <summary>
        /// Matches the status string exactly; inactive records are left out even if their status
        /// matches.
        /// </summary>
        public async Task<IEnumerable<Yasli>> GetByHareketDurumuAsync(string hareketDurumu)
        {

            return await _dbSet
                .Include(y => y.YasliDetay)
                .Include(y => y.YasliOncelikler)
                .Where(y => y.HareketDurumu == hareketDurumu && y.Aktif)
                .ToListAsync();
        }

        /// <summary>
        /// Has no Aktif filter, so inactive records are returned as well; yields null when no row
        /// has this id.
        /// </summary>
        public async Task<Yasli?> GetByIdWithDetailsAsync(int id)
        {

            return await _dbSet
                .Include(y => y.YasliDetay)
                .Include(y => y.YasliOncelikler)
                .FirstOrDefaultAsync(y => y.YasliId == id);
        }

        /// <summary>
        /// Has no Aktif filter either, and returns the first matching row or null when none
        /// matches.
        /// </summary>
        public async Task<Yasli?> GetByTCKimlikNoAsync(string tcKimlikNo)
        {
            return await _dbSet
                .Include(y => y.YasliDetay)
                .Include(y => y.YasliOncelikler)
                .FirstOrDefaultAsync(y => y.TCKimlikNo == tcKimlikNo);
        }

        public async Task<IEnumerable<Yasli>> GetByYasAraligi(int minYas, int maxYas)
        {
            // Ages are worked out from the local date with no time of day. For minYas 65 and
            // maxYas 70, births after today minus 71 years up to today minus 65 years match, so
            // anyone who has turned 70 but not 71 is included.
            var bugun = DateTime.Now.Date;
            var maxDogumTarihi = bugun.AddYears(-minYas);
            var minDogumTarihi = bugun.AddYears(-maxYas - 1);

            return await _dbSet
                .Include(y => y.YasliDetay)
                .Include(y => y.YasliOncelikler)
                .Where(y => y.DogumTarihi > minDogumTarihi &&
                           y.DogumTarihi <= maxDogumTarihi &&
                           y.Aktif)
                .ToListAsync();
        }

        public async Task<IEnumerable<Yasli>> GetByYasamDurumuAsync(string yasamDurumu)
        {
            return await _dbSet
                .Include(y => y.YasliDetay)
                .Include(y => y.YasliOncelikler)
                .Where(y => y.YasamDurumu == yasamDurumu && y.Aktif)
                .ToListAsync();
        }

        /// <summary>
        /// Counts active records for each mobility status, with the grouping done in the database;
        /// a null status becomes the key Belirtilmemiş.
        /// </summary>
        public async Task<Dictionary<string, int>> GetHareketDurumuIstatistikleriAsync()
        {
            return await _dbSet
                .Where(y => y.Aktif)
                .GroupBy(y => y.HareketDurumu)
                .Select(g => new
                {
                    HareketDurumu = g.Key,
                    Count = g.Count()
                })
                .ToDictionaryAsync(x => x.HareketDurumu ?? "Belirtilmemiş", x => x.Count);
        }

        /// <summary>
        /// Works like the mobility statistics but groups by living status, again turning a null key
        /// into Belirtilmemiş.
        /// </summary>
        public async Task<Dictionary<string, int>> GetYasamDurumuIstatistikleriAsync()
        {
            return await _dbSet
                .Where(y => y.Aktif)
                .GroupBy(y => y.YasamDurumu)
                .Select(g => new
                {
                    YasamDurumu = g.Key,
                    Count = g.Count()
                })
                .ToDictionaryAsync(x => x.YasamDurumu ?? "Belirtilmemiş", x => x.Count);
        }

        public async Task<IEnumerable<Yasli>> GetYeniKayitlarAsync(int gunSayisi = 30)
        {
            // The cutoff is midnight gunSayisi days ago and is inclusive; with the default of 30,
            // anyone registered from midnight thirty days back onward matches, newest first.
            var tarih = DateTime.Now.Date.AddDays(-gunSayisi);

            return await _dbSet
                .Include(y => y.YasliDetay)
                .Include(y => y.YasliOncelikler)
                .Where(y => y.KayitTarihi >= tarih && y.Aktif)
                .OrderByDescending(y => y.KayitTarihi)
                .ToListAsync();
        }

        public async Task<IEnumerable<Yasli>> SearchAsync(string searchTerm)
        {

            // A null, empty or whitespace-only term returns all active records instead of running
            // a filter.
            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                return await GetAktifYaslilar();
            }

            // The term is lowered once here and names are lowered inside the query, so name
            // matching ignores case; the TC number and phone fields are compared with the term
            // exactly as given.
            var lowerSearchTerm = searchTerm.ToLower();

            return await _dbSet
                .Include(y => y.YasliDetay)
                .Include(y => y.YasliOncelikler)
                .Where(y => y.Aktif && (
                    y.Ad.ToLower().Contains(lowerSearchTerm) ||
                    y.Soyad.ToLower().Contains(lowerSearchTerm) ||
                    y.TCKimlikNo.Contains(searchTerm) ||
                    y.Telefon.Contains(searchTerm) ||
                    y.YakinAdiSoyadi.ToLower().Contains(lowerSearchTerm)))
                .ToListAsync();
        }
    }
}
