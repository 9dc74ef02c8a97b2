/*
 * Same rules as the create input but without YasliId, so the caller must identify the record being
 * changed by other means.
 */
using System.ComponentModel.DataAnnotations;

namespace BakimHizmetleri.Models.DTOS.YasliOncelikDto
{
    public class UpdateYasliOncelikDto
    {
        [Required(ErrorMessage = "Öncelik puanı zorunludur")]
        [Range(0, 100, ErrorMessage = "Öncelik puanı 0-100 arasında olmalıdır")]
        public int OncelikPuan { get; set; }

        /// <summary>
        /// Inclusive range: categories 1, 2, 3 and 4 pass, while 0 and 5 fail.
        /// </summary>
        [Required(ErrorMessage = "Öncelik kategorisi zorunludur")]
        [Range(1, 4, ErrorMessage = "Öncelik kategorisi 1-4 arasında olmalıdır")]
        public int OncelikKategorisi { get; set; }

        [Required(ErrorMessage = "Değerlendirme tarihi zorunludur")]
        public DateTime DegerlendirmeTarihi { get; set; }

        public DateTime? BirSonrakiDeğerlendirmeTarihi { get; set; }

        [StringLength(500, ErrorMessage = "Açıklama en fazla 500 karakter olabilir")]
        public string? Aciklama { get; set; }

        public int? YasliDetayId { get; set; }
    }
}
