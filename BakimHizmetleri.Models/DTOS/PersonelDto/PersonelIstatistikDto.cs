/*
 * Staff statistics in one object: totals, active and inactive counts, counts by Cinsiyet, logins
 * this month, average age, and distributions keyed by Unvan, region and Vardiya.
 */
namespace BakimHizmetleri.Models.DTOS.PersonelDto
{
    public class PersonelIstatistikDto
    {
        public int ToplamPersonelSayisi { get; set; }
        public int AktifPersonelSayisi { get; set; }
        public int PasifPersonelSayisi { get; set; }
        public int ErkekPersonelSayisi { get; set; }
        public int KadinPersonelSayisi { get; set; }
        public int BuAyGirisYapanPersonel { get; set; }
        public double OrtalamaYas { get; set; }
        /// <summary>
        /// The dictionaries are not initialised here and stay null until something fills them.
        /// </summary>
        public Dictionary<string, int> UnvanDagilimi { get; set; }
        public Dictionary<string, int> BolgeDagilimi { get; set; }
        public Dictionary<string, int> VardiyaDagilimi { get; set; }
    }
}
