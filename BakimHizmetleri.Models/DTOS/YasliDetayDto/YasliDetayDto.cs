/*
 * Form models for a client's detail record, layered by inheritance: the create form holds all the
 * fields and the update form adds ID.
 */
using System.ComponentModel.DataAnnotations;

namespace BakimHizmetleri.Models.DTOS.YasliDetayDto
{
    /// <summary>
    /// The record as read. It has the update form's members, so one view serves both.
    /// </summary>
    public class YasliDetayDto : YasliDetayUpdateDto
    {
    }

    /// <summary>
    /// ID names the existing record. YasliMappings.ToUpdateDto fills it, and the service interface
    /// returns this type for reads as well.
    /// </summary>
    public class YasliDetayUpdateDto : YasliDetayCreateDto
    {
        public int ID { get; set; }
    }

    public class YasliDetayCreateDto
    {
        /// <summary>
        /// YasliId is the foreign key of the one-to-one link, so it decides which client the record
        /// belongs to.
        /// </summary>
        public int YasliId { get; set; }
        public bool Diyabet { get; set; }
        public bool Hipertansiyon { get; set; }
        public bool KalpHastaligi { get; set; }
        public bool KOAH { get; set; }
        public bool Demans { get; set; }
        public bool Kanser { get; set; }
        public bool EngellilikRaporuVar { get; set; }
        /// <summary>
        /// Nullable, so a rate can be absent even when EngellilikRaporuVar is true; nothing here
        /// ties the two together.
        /// </summary>
        public int? EngellilikOrani { get; set; }

        [StringLength(200)]
        public string EngellilikTuru { get; set; }

        [StringLength(500)]
        public string DigerHastaliklar { get; set; }

        [StringLength(1000)]
        public string Ilaclar { get; set; }

        [StringLength(50)]
        public string BeyinFonksiyonDurumu { get; set; }

        [StringLength(50)]
        public string BeslenmeDurumu { get; set; }

        [StringLength(2000)]
        public string EkNotlar { get; set; }
    }
}
