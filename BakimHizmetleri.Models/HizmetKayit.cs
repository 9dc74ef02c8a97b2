/*
 * Entity for one service that a staff member gives to an elderly person. It links to both through
 * foreign keys and has a completion flag that starts false.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BakimHizmetleri.Models
{
    public class HizmetKayit
    {
        [Key]
        public int HizmetKayitId { get; set; }

        [Required]
        public int PersonelId { get; set; }

        [Required]
        public int YasliId { get; set; }

        [Required]
        public DateTime HizmetTarihi { get; set; }

        [Required]
        [StringLength(50)]
        public string HizmetTuru { get; set; } // Fizik Tedavi, Hemşire Bakımı, Öğretmen Dersi, Psikolojik, Beslenme, Sosyal Aktivite, vb.

        [StringLength(1000)]
        public string YapilanIslem { get; set; }

        [StringLength(500)]
        public string Notlar { get; set; }

        [Required]
        public bool Tamamlandi { get; set; } = false;

        /// <summary>
        /// The default comes from the local clock when the object is constructed, not when it is
        /// saved.
        /// </summary>
        public DateTime KayitTarihi { get; set; } = DateTime.Now;

        // Navigation properties
        [ForeignKey("PersonelId")]
        public virtual Personel Personel { get; set; }

        [ForeignKey("YasliId")]
        public virtual Yasli Yasli { get; set; }
    }
}
