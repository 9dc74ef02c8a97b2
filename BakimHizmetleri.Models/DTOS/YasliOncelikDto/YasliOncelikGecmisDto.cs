/*
 * One history entry of a person's priority assessments. It carries the category both as a number
 * and as a display name, plus how the entry was created.
 */
using System;

namespace BakimHizmetleri.Models.DTOS.YasliOncelikDto
{
    public class YasliOncelikGecmisDto
    {
        public int Id { get; set; }
        public int OncelikPuan { get; set; }
        public int OncelikKategorisi { get; set; }
        /// <summary>
        /// Display text for OncelikKategorisi; nothing here derives one from the other, so the two
        /// must be set together.
        /// </summary>
        public string OncelikKategorisiAdi { get; set; }
        public DateTime DegerlendirmeTarihi { get; set; }
        public string? Aciklama { get; set; }
        public DateTime KayitTarihi { get; set; }
        public string DegerlendirmeTipi { get; set; } // "Yaşlı Ekleme" veya "Manuel Yinelenme"
    }
}
