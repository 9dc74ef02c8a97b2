/*
 * Queries priority assessments (YasliOncelik) for elderly people through EF Core, using the _dbSet
 * inherited from GenericRepository. Each record holds a person id, a score (OncelikPuan), a
 * category, an assessment date and an optional next assessment date. Many list methods return
 * every matching record, so one person can appear several times. The statistics methods first
 * reduce the data to each person's newest assessment by grouping on YasliId, then count or average
 * in memory. Date windows use the local clock; OncelikGuncellemeBekliyorMuAsync builds on
 * GetSonDegerlendirmeAsync, and GetKritikDurumYaslilarAsync delegates to
 * GetYuksekOncelikliYaslilarAsync.
 */
using Microsoft.EntityFrameworkCore;
using BakimHizmetleri.Models;
using BakimHizmetleri.Data.Repository;
using BakimHizmetleri.Data.Repository.IRepository;

namespace BakimHizmetleri.Repositories.Implementations
{
    public class YasliOncelikRepository : GenericRepository<YasliOncelik>, IYasliOncelikRepository
    {
        /// <summary>
        /// The context goes to the base class, which supplies the _dbSet that every query here
        /// reads.
        /// </summary>
        public YasliOncelikRepository(ApplicationDbContext context) : base(context)
        {
        }

        // YasliOncelik'e Özel Metodlar

        // Yaşlının güncel önceliği (son değerlendirme)
        public async Task<YasliOncelik> GetGuncelOncelikByYasliIdAsync(int yasliId)
        {
            // Newest record first, then FirstOrDefaultAsync, so this returns null for a person
            // with no assessments; it loads both Yasli and YasliDetay, while
            // GetSonDegerlendirmeAsync loads only Yasli.
            return await _dbSet
                .Include(yo => yo.Yasli)
                .Include(yo => yo.YasliDetay)
                .Where(yo => yo.YasliId == yasliId)
                .OrderByDescending(yo => yo.DegerlendirmeTarihi)
                .FirstOrDefaultAsync();
        }

        // Yaşlının tüm değerlendirmeleri (en yeni önce)
        public async Task<IEnumerable<YasliOncelik>> GetOncelikGecmisiByYasliIdAsync(int yasliId)
        {
            // No Include here, so the navigation properties are not loaded by this query; a person
            // without records gets an empty list.
            return await _dbSet
                .Where(yo => yo.YasliId == yasliId)
                .OrderByDescending(yo => yo.DegerlendirmeTarihi)
                .ToListAsync();
        }

        // Öncelik kategorisine göre
        public async Task<IEnumerable<YasliOncelik>> GetByOncelikKategorisiAsync(int oncelikKategorisi)
        {
            // Matches every record in the category, not only the latest per person, so one person
            // may appear more than once.
            return await _dbSet
                .Include(yo => yo.Yasli)
                .Include(yo => yo.YasliDetay)
                .Where(yo => yo.OncelikKategorisi == oncelikKategorisi)
                .OrderByDescending(yo => yo.DegerlendirmeTarihi)
                .ToListAsync();
        }

        // Belirli puan aralığındaki öncelikler
        public async Task<IEnumerable<YasliOncelik>> GetByOncelikPuanAraligi(int minPuan, int maxPuan)
        {
            // Both bounds are inclusive, and minPuan greater than maxPuan gives an empty list;
            // equal scores are ordered newest first.
            return await _dbSet
                .Include(yo => yo.Yasli)
                .Include(yo => yo.YasliDetay)
                .Where(yo => yo.OncelikPuan >= minPuan && yo.OncelikPuan <= maxPuan)
                .OrderByDescending(yo => yo.OncelikPuan)
                .ThenByDescending(yo => yo.DegerlendirmeTarihi)
                .ToListAsync();
        }

        // Bu ayki değerlendirmeler
        public async Task<int> GetBuAyDegerlendirmeSayisiAsync()
        {
            // First day of the current month at midnight, e.g. on 15 March this is 1 March 00:00,
            // and buAySon becomes 31 March 00:00.
            var buAyBaslangic = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            var buAySon = buAyBaslangic.AddMonths(1).AddDays(-1);

            // Counts all records rather than people; the upper bound compares only the date part,
            // so assessments at any time on the last day are counted.
            return await _dbSet
                .CountAsync(yo => yo.DegerlendirmeTarihi >= buAyBaslangic &&
                                yo.DegerlendirmeTarihi.Date <= buAySon);
        }

        // Bugünkü değerlendirmeler
        public async Task<IEnumerable<YasliOncelik>> GetBugunkuDegerlendirmelerAsync()
        {
            // Midnight of today in local time.
            var bugun = DateTime.Now.Date;

            // Comparing the date part matches an assessment made at any time today.
            return await _dbSet
                .Include(yo => yo.Yasli)
                .Where(yo => yo.DegerlendirmeTarihi.Date == bugun)
                .OrderByDescending(yo => yo.DegerlendirmeTarihi)
                .ToListAsync();
        }

        // Kritik durumdaki yaşlılar (90 puan ve üzeri)
        public async Task<IEnumerable<YasliOncelik>> GetKritikDurumYaslilarAsync()
        {
            // The threshold is inclusive, so a score of exactly 90 counts as critical.
            return await GetYuksekOncelikliYaslilarAsync(90); // 90 ve üzeri kritik
        }

        // Yüksek öncelikli yaşlılar (80 puan ve üzeri)
        public async Task<IEnumerable<YasliOncelik>> GetYuksekOncelikliYaslilarAsync(int minOncelikPuan = 80)
        {
            // Scans all records, so a person with several high assessments appears once per
            // record.
            return await _dbSet
                .Include(yo => yo.Yasli)
                .Include(yo => yo.YasliDetay)
                .Where(yo => yo.OncelikPuan >= minOncelikPuan)
                .OrderByDescending(yo => yo.OncelikPuan)
                .ToListAsync();
        }

        // Düşük öncelikli yaşlılar (30 puan ve altı)
        public async Task<IEnumerable<YasliOncelik>> GetDusukOncelikliYaslilarAsync(int maxOncelikPuan = 30)
        {
            // Her yaşlının en son değerlendirmesini bul
            var sonOncelikler = await _dbSet
                .Include(yo => yo.Yasli)
                .GroupBy(yo => yo.YasliId)
                .Select(g => g.OrderByDescending(yo => yo.DegerlendirmeTarihi).First())
                .Where(yo => yo.OncelikPuan <= maxOncelikPuan)
                .OrderBy(yo => yo.OncelikPuan)
                .ToListAsync();

            // The filter was applied to each person's newest assessment only, so with the default
            // 30 a person whose latest score is 50 is excluded even if an older score was 20.
            return sonOncelikler;
        }

        // Tarih aralığındaki öncelik değerlendirmeleri
        public async Task<IEnumerable<YasliOncelik>> GetTarihAralığindakiDegerlendirmelerAsync(DateTime baslangic, DateTime bitis)
        {
            // Both ends are compared by date only, so the whole of the bitis day is included, and
            // baslangic after bitis yields nothing.
            return await _dbSet
                .Include(yo => yo.Yasli)
                .Where(yo => yo.DegerlendirmeTarihi.Date >= baslangic.Date &&
                           yo.DegerlendirmeTarihi.Date <= bitis.Date)
                .OrderByDescending(yo => yo.DegerlendirmeTarihi)
                .ToListAsync();
        }

        // Değerlendirmesi geçmiş olan yaşlılar
        public async Task<IEnumerable<YasliOncelik>> GetDegerlendirmesiGecenlerAsync()
        {
            var bugun = DateTime.Now.Date;

            // Every record with a next date strictly before today qualifies, not only the newest
            // one per person; the most overdue date comes first.
            return await _dbSet
                .Include(yo => yo.Yasli)
                .Where(yo => yo.BirSonrakiDeğerlendirmeTarihi.HasValue &&
                           yo.BirSonrakiDeğerlendirmeTarihi.Value.Date < bugun)
                .OrderBy(yo => yo.BirSonrakiDeğerlendirmeTarihi)
                .ToListAsync();
        }

        // Yakın tarihte değerlendirme yapılacak olanlar
        public async Task<IEnumerable<YasliOncelik>> GetYakinDegerlendirmeGerekenlerAsync(int gunSayisi = 7)
        {
            var bugun = DateTime.Now.Date;
            // The window includes both ends, e.g. gunSayisi 7 on the 10th covers the 10th through
            // the 17th; a negative value puts hedefTarih before today and matches nothing.
            var hedefTarih = bugun.AddDays(gunSayisi);

            return await _dbSet
                .Include(yo => yo.Yasli)
                .Where(yo => yo.BirSonrakiDeğerlendirmeTarihi.HasValue &&
                           yo.BirSonrakiDeğerlendirmeTarihi.Value.Date >= bugun &&
                           yo.BirSonrakiDeğerlendirmeTarihi.Value.Date <= hedefTarih)
                .OrderBy(yo => yo.BirSonrakiDeğerlendirmeTarihi)
                .ToListAsync();
        }

        // Öncelik kategorisi dağılımı
        public async Task<Dictionary<int, int>> GetOncelikKategorisiIstatistikleriAsync()
        {
            // One category per person, taken from that person's newest assessment.
            var sonKategoriler = await _dbSet
                .GroupBy(yo => yo.YasliId)
                .Select(g => g.OrderByDescending(yo => yo.DegerlendirmeTarihi).First().OncelikKategorisi)
                .ToListAsync();

            // The counting runs in memory; categories held by nobody are absent from the
            // dictionary rather than mapped to zero.
            return sonKategoriler
                .GroupBy(k => k)
                .ToDictionary(g => g.Key, g => g.Count());
        }

        // Öncelik puanı dağılımı
        public async Task<Dictionary<string, int>> GetOncelikPuanDagilimiAsync()
        {
            var sonPuanlar = await _dbSet
                .GroupBy(yo => yo.YasliId)
                .Select(g => g.OrderByDescending(yo => yo.DegerlendirmeTarihi).First().OncelikPuan)
                .ToListAsync();

            // All five keys are always present, even with a count of zero; scores outside 0 to 100
            // land in no bucket, e.g. 20 counts as Çok Düşük and 21 as Düşük.
            return new Dictionary<string, int>
            {
                ["Çok Düşük (0-20)"] = sonPuanlar.Count(p => p >= 0 && p <= 20),
                ["Düşük (21-40)"] = sonPuanlar.Count(p => p >= 21 && p <= 40),
                ["Orta (41-60)"] = sonPuanlar.Count(p => p >= 41 && p <= 60),
                ["Yüksek (61-80)"] = sonPuanlar.Count(p => p >= 61 && p <= 80),
                ["Çok Yüksek (81-100)"] = sonPuanlar.Count(p => p >= 81 && p <= 100)
            };
        }

        // Ortalama öncelik puanı
        public async Task<double> GetOrtalamaOncelikPuaniAsync()
        {
            var sonOncelikler = await _dbSet
                .GroupBy(yo => yo.YasliId)
                .Select(g => g.OrderByDescending(yo => yo.DegerlendirmeTarihi).First().OncelikPuan)
                .ToListAsync();

            // Average throws on an empty sequence, so no data returns 0; integer scores average to
            // a double, e.g. 70 and 85 give 77.5.
            return sonOncelikler.Any() ? sonOncelikler.Average() : 0;
        }

        // Toplam değerlendirme sayısı
        public async Task<int> GetToplamDegerlendirmeSayisiAsync()
        {
            // Counts every record, including repeat assessments of the same person, unlike the
            // averages that use only the latest one.
            return await _dbSet.CountAsync();
        }

        // Belirtilen kategoride olan yaşlıların ortalama öncelik puanı
        public async Task<double> GetOrtalamaOncelikPuaniByKategoriAsync(int kategoriId)
        {
            // The category filter runs after picking each person's newest assessment, so someone
            // whose older assessment was in the category but whose latest is not is left out.
            var sonOncelikler = await _dbSet
                .GroupBy(yo => yo.YasliId)
                .Select(g => g.OrderByDescending(yo => yo.DegerlendirmeTarihi).First())
                .Where(yo => yo.OncelikKategorisi == kategoriId)
                .Select(yo => yo.OncelikPuan)
                .ToListAsync();

            // Returns 0 when nobody is currently in the category.
            return sonOncelikler.Any() ? sonOncelikler.Average() : 0;
        }

        // Yaşlının son değerlendirmesi
        public async Task<YasliOncelik> GetSonDegerlendirmeAsync(int yasliId)
        {
            return await _dbSet
                .Include(yo => yo.Yasli)
                .Where(yo => yo.YasliId == yasliId)
                .OrderByDescending(yo => yo.DegerlendirmeTarihi)
                .FirstOrDefaultAsync();
        }

        // Geçmiş öncelik değişiklikleri (son N kayıt)
        public async Task<IEnumerable<YasliOncelik>> GetGecmisOncelikDegisiklikleriAsync(int yasliId, int kayitSayisi = 10)
        {
            // Take runs after the descending sort, so this keeps the newest kayitSayisi records; 0
            // gives an empty list.
            var gecmisDegerlendirmeler = await _dbSet
                .Include(yo => yo.Yasli)
                .Where(yo => yo.YasliId == yasliId)
                .OrderByDescending(yo => yo.DegerlendirmeTarihi)
                .Take(kayitSayisi)
                .ToListAsync();

            return gecmisDegerlendirmeler;
        }

        // Değerlendirme güncellemesi gereken (sonraki değerlendirme tarihi gelmiş veya geçmiş)
        public async Task<bool> OncelikGuncellemeBekliyorMuAsync(int yasliId)
        {
            var sonDegerlendirme = await GetSonDegerlendirmeAsync(yasliId);
            // The null-conditional covers both cases: a person with no assessments and a latest
            // assessment without a next date both return false.
            if (sonDegerlendirme?.BirSonrakiDeğerlendirmeTarihi == null)
                return false;

            // Due today counts as pending, e.g. a next date of today returns true and tomorrow
            // returns false.
            return sonDegerlendirme.BirSonrakiDeğerlendirmeTarihi.Value.Date <= DateTime.Now.Date;
        }

        // Özel arama: Değerlendirme açıklamasında belirli kelimeler
        public async Task<IEnumerable<YasliOncelik>> SearchByAciklamaAsync(string searchTerm)
        {
            // A null or blank term returns an empty list without querying the database.
            if (string.IsNullOrWhiteSpace(searchTerm))
                return new List<YasliOncelik>();

            // Both sides are lowercased, so the match ignores case; records whose Aciklama is null
            // are skipped.
            return await _dbSet
                .Include(yo => yo.Yasli)
                .Where(yo => yo.Aciklama != null &&
                           yo.Aciklama.ToLower().Contains(searchTerm.ToLower()))
                .OrderByDescending(yo => yo.DegerlendirmeTarihi)
                .ToListAsync();
        }
    }
}
