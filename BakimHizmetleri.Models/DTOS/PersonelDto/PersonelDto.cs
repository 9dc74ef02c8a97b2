/*
 * Full read model of one staff member: the editable fields plus SicilNo, Aktif, Yas, leaving
 * details, registration and update times, and the last login time and IP.
 */
namespace BakimHizmetleri.Models.DTOS.PersonelDto
{
    public class PersonelDto
    {
        public int PersonelId { get; set; }
        public string TCKimlikNo { get; set; }
        public string Ad { get; set; }
        public string Soyad { get; set; }
        public DateTime DogumTarihi { get; set; }
        /// <summary>
        /// Yas sits next to DogumTarihi, but nothing here derives one from the other, so whoever
        /// fills the DTO must keep them in step.
        /// </summary>
        public int Yas { get; set; }
        public string Cinsiyet { get; set; }
        public string Telefon { get; set; }
        public string Email { get; set; }
        public string Adres { get; set; }
        public string Unvan { get; set; }
        public string UzmanlikAlani { get; set; }
        public string SicilNo { get; set; }
        public DateTime IseBaslamaTarihi { get; set; }
        public string CalismaBolgesi { get; set; }
        public string Vardiya { get; set; }
        public bool Aktif { get; set; }
        public DateTime? IstenAyrilmaTarihi { get; set; }
        public string AyrilmaNedeni { get; set; }
        public DateTime KayitTarihi { get; set; }
        public DateTime? GuncellemeTarihi { get; set; }
        public DateTime? SonGirisTarihi { get; set; }
        public string SonGirisIP { get; set; }
    }
}
