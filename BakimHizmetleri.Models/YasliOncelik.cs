/*
 * Stored priority assessment for an elderly person: a score, a category, the assessment and
 * next-assessment dates, a note, and an optional link to the health-detail row it was based on.
 */
namespace BakimHizmetleri.Models
{
    public class YasliOncelik
    {
        public int Id { get; set; }
        public int YasliId { get; set; }

        public int OncelikPuan { get; set; }
        public int OncelikKategorisi { get; set; }

        public DateTime DegerlendirmeTarihi { get; set; }
        public DateTime? BirSonrakiDeğerlendirmeTarihi { get; set; }
        public string? Aciklama { get; set; }
        public DateTime KayitTarihi { get; set; }

        /// <summary>
        /// Nullable, so an assessment can exist without a detail row; in that case the YasliDetay
        /// navigation is null.
        /// </summary>
        public int? YasliDetayId { get; set; }

        public virtual Yasli? Yasli { get; set; }
        public virtual YasliDetay YasliDetay { get; set; }
    }
}
