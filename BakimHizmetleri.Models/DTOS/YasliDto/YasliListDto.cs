/*
 * Row shape for lists of elderly people. It flattens the person's fields next to an optional
 * priority category and the relative's contact details.
 */
using System;

namespace BakimHizmetleri.Models.DTOS.YasliDto
{
    public class YasliListDto
    {
        public int YasliId { get; set; }
        public string Ad { get; set; }
        public string Soyad { get; set; }
        public string TCKimlikNo { get; set; }
        public int Yas { get; set; }
        public string Cinsiyet { get; set; }
        public string Telefon { get; set; }
        public string Adres { get; set; }
        public string YasamDurumu { get; set; }
        public string HareketDurumu { get; set; }
        /// <summary>
        /// Nullable, unlike the other numbers here, so a row can have no category; the priority
        /// input DTOs accept categories 1–4 only.
        /// </summary>
        public int? Kategori { get; set; }
        public bool Aktif { get; set; }

        // YENİ ALANLAR - Listede görünsünler
        public DateTime DogumTarihi { get; set; }
        public string YakinAdiSoyadi { get; set; }
        public string YakinTelefon { get; set; }
    }
}
