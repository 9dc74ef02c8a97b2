/*
 * Read model for one elderly person that carries the stored fields, values derived from them and
 * optional related data. Ad and Soyad appear both separately and joined in AdSoyad, and Yas sits
 * beside DogumTarihi, so whoever fills this object must keep each pair consistent.
 */
using System;
using System.Collections.Generic;
using BakimHizmetleri.Models.DTOS.YasliOncelikDto;

namespace BakimHizmetleri.Models.DTOS.YasliDto
{
    public class YasliDto
    {
        public int YasliId { get; set; }
        public string TCKimlikNo { get; set; }
        public string Ad { get; set; }
        public string Soyad { get; set; }
        public string AdSoyad { get; set; } // Ad + Soyad birleşik
        public DateTime DogumTarihi { get; set; }
        /// <summary>
        /// Nothing here computes this from DogumTarihi; it holds whatever value the filler set.
        /// </summary>
        public int Yas { get; set; }
        public string Cinsiyet { get; set; }
        public string Telefon { get; set; }
        public string Adres { get; set; }
        public string YakinAdiSoyadi { get; set; }
        public string YakinTelefon { get; set; }
        public string YasamDurumu { get; set; }
        public string HareketDurumu { get; set; }
        public DateTime KayitTarihi { get; set; }
        public bool Aktif { get; set; }

        // İlişkili veriler
        public YasliDetay? YasliDetay { get; set; }
        /// <summary>
        /// Nullable, so consumers must handle null as well as an empty list.
        /// </summary>
        public List<CreateYasliOncelikDto>? Oncelikler { get; set; }
    }
}
