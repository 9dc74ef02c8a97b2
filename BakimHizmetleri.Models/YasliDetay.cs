/*
 * Health profile for one elderly person: flags for chronic conditions, disability data, and
 * free-text fields for other illnesses, medication, cognition, nutrition and notes.
 */
using System.ComponentModel.DataAnnotations;

namespace BakimHizmetleri.Models
{
    public class YasliDetay
    {
        /// <summary>
        /// Named ID with no [Key] attribute, so Entity Framework's naming convention chooses it as
        /// the key.
        /// </summary>
        public int ID { get; set; }
        public int YasliId { get; set; }

        public bool Diyabet { get; set; }
        public bool Hipertansiyon { get; set; }
        public bool KalpHastaligi { get; set; }
        public bool KOAH { get; set; }
        public bool Demans { get; set; }
        public bool Kanser { get; set; }

        public bool EngellilikRaporuVar { get; set; }
        /// <summary>
        /// Nullable and separate from EngellilikRaporuVar; nothing here ties the two, so a rate can
        /// be set without the flag.
        /// </summary>
        public int? EngellilikOrani { get; set; }

        [StringLength(200)]
        public string? EngellilikTuru { get; set; }

        [StringLength(500)]
        public string? DigerHastaliklar { get; set; }

        [StringLength(1000)]
        public string? Ilaclar { get; set; }

        [StringLength(50)]
        public string? BeyinFonksiyonDurumu { get; set; }

        [StringLength(50)]
        public string? BeslenmeDurumu { get; set; }

        [StringLength(2000)]
        public string? EkNotlar { get; set; }

        // Navigation Property - FK burada
        public virtual Yasli Yasli { get; set; }
    }
}
