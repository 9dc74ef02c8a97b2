/*
 * Aggregate figures over priority assessments: counts per category and per score band, the mean
 * score, the total and this month's count.
 */
using System.Collections.Generic;

namespace BakimHizmetleri.Models.DTOS.YasliOncelikDto
{
    public class YasliOncelikIstatistikDto
    {
        public Dictionary<int, int> KategoriDagilimi { get; set; } = new Dictionary<int, int>(); // Kategori -> Sayı
        /// <summary>
        /// The band labels are chosen by whoever fills the dictionary; nothing here fixes the
        /// bands.
        /// </summary>
        public Dictionary<string, int> PuanDagilimi { get; set; } = new Dictionary<string, int>(); // Puan aralığı -> Sayı
        public double OrtalamaPuan { get; set; }
        public int ToplamDegerlendirmeSayisi { get; set; }
        public int BuAyDegerlendirmeSayisi { get; set; }
    }
}
