/*
 * Staff entity holding identity, contact, job and shift details, login credentials and related
 * state, and links to services, appointments and elderly assignments. Required marks and
 * StringLength caps act as validation rules on the values.
 */
using System.ComponentModel.DataAnnotations;

namespace BakimHizmetleri.Models
{
    /// <summary>
    /// Staff member. SifreHash and Salt fit the pair PasswordHelper.HashPassword returns: 64 and 24
    /// Base64 characters, well under 255.
    /// </summary>
    public class Personel
    {
        [Key]
        public int PersonelId { get; set; }

        /// <summary>
        /// Only the length is checked here, unlike TCKimlikAttribute, which also requires digits.
        /// </summary>
        [Required]
        [StringLength(11, MinimumLength = 11)]
        public string TCKimlikNo { get; set; }

        [Required]
        [StringLength(50)]
        public string Ad { get; set; }

        [Required]
        [StringLength(50)]
        public string Soyad { get; set; }

        [Required]
        public DateTime DogumTarihi { get; set; }

        [Required]
        [StringLength(1)]
        public string Cinsiyet { get; set; } //E,K

        [Required]
        [StringLength(20)]
        public string Telefon { get; set; }

        [Required]
        [StringLength(100)]
        public string Email { get; set; }

        [Required]
        [StringLength(500)]
        public string Adres { get; set; }

        [Required]
        [StringLength(50)]
        public string Unvan { get; set; } // Öğretmen, Doktor, Hemşire, Bakıcı, vb.

        [Required]
        [StringLength(100)]
        public string UzmanlikAlani { get; set; }

        [StringLength(20)]
        public string SicilNo { get; set; } // Meslek sicil numarası

        [Required]
        public DateTime IseBaslamaTarihi { get; set; }

        [Required]
        public bool Aktif { get; set; } = true;

        /// <summary>
        /// Taken from the local clock when the object is constructed.
        /// </summary>
        public DateTime KayitTarihi { get; set; } = DateTime.Now;

        [StringLength(50)]
        public string CalismaBolgesi { get; set; } // Çalıştığı ev bakım bölgesi

        [StringLength(20)]
        public string Vardiya { get; set; } // Gündüz, Gece, Dönüşümlü

        // Kimlik Doğrulama ve Yetkilendirme Alanları
        [Required]
        [StringLength(255)]
        public string SifreHash { get; set; }

        /// <summary>
        /// Not required here, but PasswordHelper.VerifyPassword returns false when the salt is null
        /// or empty, so every check made through it then fails.
        /// </summary>
        [StringLength(255)]
        public string Salt { get; set; }

        public bool IlkGirisYapildi { get; set; } = false;

        public DateTime? IstenAyrilmaTarihi { get; set; }

        [StringLength(500)]
        public string AyrilmaNedeni { get; set; }

        public DateTime? GuncellemeTarihi { get; set; }
        public DateTime? SonGirisTarihi { get; set; }

        public string? SonGirisIP { get; set; }

        /// <summary>
        /// PasswordHelper.GeneratePasswordResetToken gives 32 random bytes as a 44-character Base64
        /// string; no length cap is set on this column.
        /// </summary>
        public string? SifreSifirlamaToken { get; set; }
        /// <summary>
        /// PasswordHelper.IsPasswordResetTokenValid compares this with the local DateTime.Now: with
        /// the default 24 hours, a stamp 23.5 hours old passes and one 24.5 hours old fails, and
        /// null always fails.
        /// </summary>
        public DateTime? SifreSifirlamaTokenTarihi { get; set; }

        // Navigation properties
        public virtual ICollection<HizmetKayit> HizmetKayitlari { get; set; } = new List<HizmetKayit>();
        public virtual ICollection<Randevu> Randevular { get; set; } = new List<Randevu>();
        /// <summary>
        /// Defaults to 3 when a Personel is constructed in code; a value loaded into the object
        /// replaces it.
        /// </summary>
        public int GunlukKapasite { get; set; } = 3;

        /// <summary>
        /// Join rows to elderly people; one staff member can have several, each with its own title
        /// and active flag.
        /// </summary>
        public virtual ICollection<PersonelYasli> PersonelYasliAtamalari { get; set; } = new List<PersonelYasli>();
    }
}
