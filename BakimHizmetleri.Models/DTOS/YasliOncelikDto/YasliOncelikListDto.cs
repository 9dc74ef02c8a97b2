/*
 * Row shape for priority lists. It gives a ready-to-show category name and colour in place of the
 * numeric category, plus the person's name and phone.
 */
using System;

namespace BakimHizmetleri.Models.DTOS.YasliOncelikDto
{
    public class YasliOncelikListDto
    {
        public int Id { get; set; }
        public int YasliId { get; set; }
        public string YasliAdSoyad { get; set; }
        public string? YasliTelefon { get; set; }
        public int OncelikPuan { get; set; }
        public string OncelikKategoriAdi { get; set; }
        public string OncelikRengi { get; set; }
        public DateTime DegerlendirmeTarihi { get; set; }
        public DateTime? BirSonrakiDeğerlendirmeTarihi { get; set; }
        /// <summary>
        /// Plain values with no logic behind them here; the filler computes them, as for the
        /// matching fields on YasliOncelikDto.
        /// </summary>
        public bool YenilenmeLiMi { get; set; }
        public int GunSayisi { get; set; }
    }
}
