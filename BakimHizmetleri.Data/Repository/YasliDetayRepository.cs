/*
 * Answers care-record queries over YasliDetay rows: filtering by nutrition, brain-function,
 * disability and disease fields, free-text search over medications and notes, and count or average
 * statistics. Each method builds one or more LINQ queries on the inherited _dbSet and awaits them,
 * so nothing runs until ToListAsync, CountAsync or ToDictionaryAsync. List queries eager-load the
 * related Yasli through Include, while the statistics methods return only numbers and skip it.
 * Methods that issue several counts await each one before starting the next, keeping one operation
 * at a time on the shared context.
 */
using BakimHizmetleri.Data.Repository.IRepository;
using BakimHizmetleri.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BakimHizmetleri.Data.Repository
{
    public class YasliDetayRepository : GenericRepository<YasliDetay>, IYasliDetayRepository
    {
        public YasliDetayRepository(ApplicationDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns every detail row with its Yasli loaded, so callers can read the linked person
        /// without further queries.
        /// </summary>
        public async Task<IEnumerable<YasliDetay>> GetAllAsync()
        {
            return await _dbSet
                .Include(x => x.Yasli)
                .ToListAsync();
        }

        // Beslenme Durumu Sorguları
        public async Task<IEnumerable<YasliDetay>> GetByBeslenmeDurumuAsync(string beslenmeDurumu)
        {
            return await _dbSet
                .Include(yd => yd.Yasli)
                .Where(yd => yd.BeslenmeDurumu == beslenmeDurumu)
                .ToListAsync();
        }

        /// <summary>
        /// Groups by the stored text, so each distinct value becomes a key. Three "Normal" rows and
        /// one other value give two keys with counts 3 and 1. Null or empty values are left out,
        /// and an empty table gives an empty dictionary.
        /// </summary>
        public async Task<Dictionary<string, int>> GetBeslenmeDurumuIstatistikleriAsync()
        {
            return await _dbSet
                .Where(yd => !string.IsNullOrEmpty(yd.BeslenmeDurumu))
                .GroupBy(yd => yd.BeslenmeDurumu)
                .ToDictionaryAsync(g => g.Key, g => g.Count());
        }

        // Beyin Fonksiyon Durumu Sorguları
        public async Task<IEnumerable<YasliDetay>> GetByBeyinFonksiyonDurumuAsync(string beyinFonksiyonDurumu)
        {
            return await _dbSet
                .Include(yd => yd.Yasli)
                .Where(yd => yd.BeyinFonksiyonDurumu == beyinFonksiyonDurumu)
                .ToListAsync();
        }

        /// <summary>
        /// Works the same way as the nutrition statistics: null or empty values are skipped and
        /// each distinct text is counted.
        /// </summary>
        public async Task<Dictionary<string, int>> GetBeyinFonksiyonIstatistikleriAsync()
        {
            return await _dbSet
                .Where(yd => !string.IsNullOrEmpty(yd.BeyinFonksiyonDurumu))
                .GroupBy(yd => yd.BeyinFonksiyonDurumu)
                .ToDictionaryAsync(g => g.Key, g => g.Count());
        }

        // Engellilik Sorguları
        public async Task<IEnumerable<YasliDetay>> GetByEngellilikDurumuAsync(bool engellilikRaporuVar)
        {
            return await _dbSet
                .Include(yd => yd.Yasli)
                .Where(yd => yd.EngellilikRaporuVar == engellilikRaporuVar)
                .ToListAsync();
        }

        /// <summary>
        /// Both bounds are inclusive and the report flag must be set. Rows with no rate never
        /// match, and a minOran above maxOran returns nothing.
        /// </summary>
        public async Task<IEnumerable<YasliDetay>> GetByEngellilikOraniAsync(int minOran, int maxOran)
        {
            return await _dbSet
                .Include(yd => yd.Yasli)
                .Where(yd => yd.EngellilikRaporuVar == true && 
                           yd.EngellilikOrani >= minOran && 
                           yd.EngellilikOrani <= maxOran)
                .ToListAsync();
        }

        /// <summary>
        /// Counts rows by the report flag alone, whatever their rate.
        /// </summary>
        public async Task<int> GetEngelliSayisi()
        {
            return await _dbSet.CountAsync(yd => yd.EngellilikRaporuVar);
        }

        public async Task<Dictionary<string, int>> GetEngellilikIstatistikleriAsync()
        {
            // Five separate count queries run one after another. The three rate bands are subsets
            // of the "Var" count, so a reported row with a rate of 0, none, or above 100 counts
            // toward "Var" but falls in no band. A rate of 45 lands in the 40-69 band.
            var sonuc = new Dictionary<string, int>();

            // Engelli Raporu Var/Yok
            sonuc["Engelli Raporu Var"] = await _dbSet
                .CountAsync(yd => yd.EngellilikRaporuVar == true);
            sonuc["Engelli Raporu Yok"] = await _dbSet
                .CountAsync(yd => yd.EngellilikRaporuVar == false);

            // Engellilik Oranı Kategorileri
            sonuc["Hafif Engellilik (1-39%)"] = await _dbSet
                .CountAsync(yd => yd.EngellilikRaporuVar == true && 
                                yd.EngellilikOrani >= 1 && 
                                yd.EngellilikOrani <= 39);
            sonuc["Orta Engellilik (40-69%)"] = await _dbSet
                .CountAsync(yd => yd.EngellilikRaporuVar == true && 
                                yd.EngellilikOrani >= 40 && 
                                yd.EngellilikOrani <= 69);
            sonuc["Ağır Engellilik (70-100%)"] = await _dbSet
                .CountAsync(yd => yd.EngellilikRaporuVar == true && 
                                yd.EngellilikOrani >= 70 && 
                                yd.EngellilikOrani <= 100);

            return sonuc;
        }

        // Hastalık Sorguları
        public async Task<IEnumerable<YasliDetay>> GetByHastalikAsync(string hastalikTuru)
        {
            // The input is lower-cased, so "Kalp" and "kalp" both select the KalpHastaligi flag.
            // An unknown name returns an empty list instead of throwing, but a null argument
            // throws on ToLower.
            switch (hastalikTuru.ToLower())
            {
                case "hipertansiyon":
                    return await _dbSet
                        .Include(yd => yd.Yasli)
                        .Where(yd => yd.Hipertansiyon)
                        .ToListAsync();

                case "kalp":
                    return await _dbSet
                        .Include(yd => yd.Yasli)
                        .Where(yd => yd.KalpHastaligi)
                        .ToListAsync();

                case "koah":
                    return await _dbSet
                        .Include(yd => yd.Yasli)
                        .Where(yd => yd.KOAH)
                        .ToListAsync();

                case "diyabet":
                    return await _dbSet
                        .Include(yd => yd.Yasli)
                        .Where(yd => yd.Diyabet)
                        .ToListAsync();

                case "demans":
                    return await _dbSet
                        .Include(yd => yd.Yasli)
                        .Where(yd => yd.Demans)
                        .ToListAsync();

                case "kanser":
                    return await _dbSet
                        .Include(yd => yd.Yasli)
                        .Where(yd => yd.Kanser)
                        .ToListAsync();

                default:
                    return new List<YasliDetay>();
            }
        }

        /// <summary>
        /// Matches a row when at least one of the six disease flags is true.
        /// </summary>
        public async Task<IEnumerable<YasliDetay>> GetKronikHastaligiOlanlar()
        {
            return await _dbSet
                .Include(yd => yd.Yasli)
                .Where(yd => 
                    yd.Diyabet || 
                    yd.Hipertansiyon || 
                    yd.KalpHastaligi || 
                    yd.KOAH || 
                    yd.Demans || 
                    yd.Kanser)
                .ToListAsync();
        }

        public async Task<IEnumerable<YasliDetay>> GetMultipleHastalikAsync(List<string> hastaliklar)
        {
            // Each recognised name adds another Where, and these combine as AND. For example,
            // ["diyabet", "kalp"] keeps only rows with both Diabetes and KalpHastaligi set.
            // Unknown names and duplicates change nothing, and an empty list returns every row.
            var query = _dbSet.Include(yd => yd.Yasli).AsQueryable();

            foreach (var hastalik in hastaliklar)
            {
                switch (hastalik.ToLower())
                {
                    case "diyabet":
                        query = query.Where(yd => yd.Diyabet);
                        break;
                    case "hipertansiyon":
                        query = query.Where(yd => yd.Hipertansiyon);
                        break;
                    case "kalp":
                        query = query.Where(yd => yd.KalpHastaligi);
                        break;
                    case "koah":
                        query = query.Where(yd => yd.KOAH);
                        break;
                    case "demans":
                        query = query.Where(yd => yd.Demans);
                        break;
                    case "kanser":
                        query = query.Where(yd => yd.Kanser);
                        break;
                }
            }

            // The combined filter reaches the database only here, as one query.
            return await query.ToListAsync();
        }

        /// <summary>
        /// Each disease is counted on its own, so a row with two diseases counts in both entries.
        /// The sum of the values can therefore exceed the number of rows.
        /// </summary>
        public async Task<Dictionary<string, int>> GetHastalikIstatistikleriAsync()
        {
            var sonuc = new Dictionary<string, int>();

            sonuc["Diyabet"] = await _dbSet.CountAsync(yd => yd.Diyabet);
            sonuc["Hipertansiyon"] = await _dbSet.CountAsync(yd => yd.Hipertansiyon);
            sonuc["Kalp Hastalığı"] = await _dbSet.CountAsync(yd => yd.KalpHastaligi);
            sonuc["KOAH"] = await _dbSet.CountAsync(yd => yd.KOAH);
            sonuc["Demans"] = await _dbSet.CountAsync(yd => yd.Demans);
            sonuc["Kanser"] = await _dbSet.CountAsync(yd => yd.Kanser);

            return sonuc;
        }

        public async Task<IEnumerable<YasliDetay>> GetOzelBakimGerekenler()
        {
            // The brain-function texts must match exactly, including case. Besides those, the
            // demans or kanser flags, or a reported rate of 70 or higher, also qualify a row.
            return await _dbSet
                .Include(yd => yd.Yasli)
                .Where(yd => 
                    yd.BeyinFonksiyonDurumu == "Demans" ||
                    yd.BeyinFonksiyonDurumu == "Alzheimer" ||
                    yd.BeyinFonksiyonDurumu == "Yutma Güçlüğü" ||
                    yd.Demans || 
                    yd.Kanser ||
                    (yd.EngellilikRaporuVar && yd.EngellilikOrani >= 70))
                .ToListAsync();
        }

        public async Task<IEnumerable<YasliDetay>> SearchByIlacAsync(string ilacAdi)
        {
            // A null, empty or whitespace-only name returns an empty list without querying.
            if (string.IsNullOrWhiteSpace(ilacAdi))
                return new List<YasliDetay>();

            // Both sides are lower-cased before the substring test, so "asp" finds a medication
            // list containing "Aspirin".
            return await _dbSet
                .Include(yd => yd.Yasli)
                .Where(yd => yd.Ilaclar.ToLower().Contains(ilacAdi.ToLower()))
                .ToListAsync();
        }

        public async Task<IEnumerable<YasliDetay>> SearchByEkNotlarAsync(string searchTerm)
        {
            // Only null or empty terms are rejected here. A term made only of spaces is still
            // searched and matches notes that contain it.
            if (string.IsNullOrEmpty(searchTerm))
                return new List<YasliDetay>();

            return await _dbSet
                .Include(yd => yd.Yasli)
                .Where(yd => yd.EkNotlar.ToLower().Contains(searchTerm.ToLower()))
                .ToListAsync();
        }

        public async Task<double> GetOrtalamaEngellilikOrani()
        {
            // The rates of reported rows that have a value are loaded into memory and averaged
            // there.
            var engelliler = await _dbSet
                .Where(yd => yd.EngellilikRaporuVar && yd.EngellilikOrani.HasValue)
                .Select(yd => yd.EngellilikOrani.Value)
                .ToListAsync();

            // Average throws on an empty sequence, so 0 is returned when no rates exist. Rates 40,
            // 70 and 100 average to 70.
            return engelliler.Any() ? engelliler.Average() : 0;
        }
    }
}
