/*
 * Input for recording a priority assessment: a 0–100 score, a category from 1 to 4 and the
 * assessment date, tied to a person and optionally to a health-detail record.
 */
using System.ComponentModel.DataAnnotations;

namespace BakimHizmetleri.Models.DTOS.YasliOncelikDto
{
    public class CreateYasliOncelikDto
    {
        [Required(ErrorMessage = "Yaşlı ID zorunludur")]
        public int YasliId { get; set; }

        [Required(ErrorMessage = "Öncelik puanı zorunludur")]
        [Range(0, 100, ErrorMessage = "Öncelik puanı 0-100 arasında olmalıdır")]
        public int OncelikPuan { get; set; }

        [Required(ErrorMessage = "Öncelik kategorisi zorunludur")]
        [Range(1, 4, ErrorMessage = "Öncelik kategorisi 1-4 arasında olmalıdır")]
        public int OncelikKategorisi { get; set; }

        [Required(ErrorMessage = "Değerlendirme tarihi zorunludur")]
        public DateTime DegerlendirmeTarihi { get; set; }

        /// <summary>
        /// The name uses the letter ğ, the same spelling as the YasliOncelik entity property.
        /// </summary>
        public DateTime? BirSonrakiDeğerlendirmeTarihi { get; set; }

        /// <summary>
        /// Null passes; only a non-null text longer than 500 characters fails.
        /// </summary>
        [StringLength(500, ErrorMessage = "Açıklama en fazla 500 karakter olabilir")]
        public string? Aciklama { get; set; }

        public int? YasliDetayId { get; set; } // Tab 1'den gelen sağlık detayı ID'si
    }
}
