/*
 * Entity for an appointment between a staff member and an elderly person, with a type, a
 * description, a status text and timestamps.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BakimHizmetleri.Models
{
    public class Randevu
    {
        [Key]
        public int RandevuId { get; set; }

        [Required]
        public int PersonelId { get; set; }

        [Required]
        public int YasliId { get; set; }

        [Required]
        public DateTime RandevuTarihi { get; set; }

        [Required]
        [StringLength(50)]
        public string RandevuTuru { get; set; } // Evde Bakım, Doktor Muayenesi, Fizik Tedavi, Psikolojik Destek, Beslenme Danışmanlığı, vb.

        [StringLength(500)]
        public string Aciklama { get; set; }

        /// <summary>
        /// Free text capped at 20 characters; no enum limits it, so the stored value must match
        /// exactly whatever strings its readers compare against.
        /// </summary>
        [Required]
        [StringLength(20)]
        public string Durum { get; set; } // Planlandı, Tamamlandı, İptal Edildi, Ertelendi

        public DateTime KayitTarihi { get; set; } = DateTime.Now;

        /// <summary>
        /// Stays null until code sets it; KayitTarihi gets its value when the object is
        /// constructed.
        /// </summary>
        public DateTime? GuncellemeTarihi { get; set; }

        // Navigation properties
        [ForeignKey("PersonelId")]
        public virtual Personel Personel { get; set; }

        [ForeignKey("YasliId")]
        public virtual Yasli Yasli { get; set; }
    }
}
