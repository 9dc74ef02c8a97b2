/*
 * Read model for one priority assessment. It adds the person's display name and two values derived
 * from the assessment date, which the filler must compute.
 */
using System;

namespace BakimHizmetleri.Models.DTOS.YasliOncelikDto
{
    public class YasliOncelikDto
    {
        public int Id { get; set; }
        public int YasliId { get; set; }
        public int? YasliDetayId { get; set; }
        public string? YasliAdSoyad { get; set; }
        public int OncelikPuan { get; set; }
        public int OncelikKategorisi { get; set; }
        public DateTime DegerlendirmeTarihi { get; set; }
        /// <summary>
        /// Spelled with a plain g, unlike BirSonrakiDeğerlendirmeTarihi on the entity and the input
        /// DTOs.
        /// </summary>
        public DateTime? BirSonrakiDegerlendirmeTarihi { get; set; }
        public string? Aciklama { get; set; }
        public DateTime KayitTarihi { get; set; }

        // Hesaplanan alanlar
        public int GunSayisi { get; set; }        // Kaç gün önce değerlendirildi
        public bool YenilenmeLiMi { get; set; }   // 1 yıldan eski mi?
    }
}
