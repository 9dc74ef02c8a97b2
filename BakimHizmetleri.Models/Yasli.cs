/*
 * Elderly-person entity: identity, contact and next-of-kin details, living and mobility status,
 * and registration data, plus navigations to priority records, one health-detail row and staff
 * assignments.
 */
using System.ComponentModel.DataAnnotations;

namespace BakimHizmetleri.Models
{
    public class Yasli
    {
        [Key]
        public int YasliId { get; set; }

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
        public string Cinsiyet { get; set; } // E, K

        [Required]
        [StringLength(20)]
        public string Telefon { get; set; }

        [Required]
        [StringLength(500)]
        public string Adres { get; set; }

        [Required]
        [StringLength(100)]
        public string YakinAdiSoyadi { get; set; }

        /// <summary>
        /// Optional here, though YasliCreateDto requires it, so rows stored by other paths may lack
        /// it.
        /// </summary>
        [StringLength(20)]
        public string YakinTelefon { get; set; }

        [StringLength(20)]
        public string YasamDurumu { get; set; } // Evde Yalnız, Evde Bakımla, Huzurevinde

        [StringLength(20)]
        public string HareketDurumu { get; set; } // Tam Mobil, Kısmen Hareket Edebiliyor, Yatalak

        /// <summary>
        /// Has no initialiser, unlike Personel.KayitTarihi, so it stays DateTime.MinValue unless it
        /// is set.
        /// </summary>
        public DateTime KayitTarihi { get; set; }
        /// <summary>
        /// Defaults to false, unlike Personel.Aktif, which starts true; code must set it when it
        /// registers a person.
        /// </summary>
        public bool Aktif { get; set; }

        // Navigation Properties
        public virtual ICollection<YasliOncelik> YasliOncelikler { get; set; } = new List<YasliOncelik>();
        /// <summary>
        /// A single reference, so the model allows one YasliDetay per person, while priority
        /// records form a collection.
        /// </summary>
        public virtual YasliDetay YasliDetay { get; set; }
        public virtual ICollection<PersonelYasli> PersonelYasliAtamalari { get; set; } = new List<PersonelYasli>();
    }
}
