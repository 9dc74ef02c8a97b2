/*
 * Request body for editing a staff member. Shared fields carry the same rules as on creation, and
 * SicilNo and Aktif are added. PersonelController.Update receives this body together with an id
 * from the route, so the record id arrives twice.
 */
using System.ComponentModel.DataAnnotations;

namespace BakimHizmetleri.Models.DTOS.PersonelDto
{
    public class PersonelUpdateDto
    {
        /// <summary>
        /// PersonelId is bound from the body and carries no annotation; it is separate from the
        /// route id.
        /// </summary>
        public int PersonelId { get; set; }

        /// <summary>
        /// Same exact-11-character rule as on creation.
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
        public string Cinsiyet { get; set; }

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
        public string Unvan { get; set; }

        [Required]
        [StringLength(100)]
        public string UzmanlikAlani { get; set; }

        [StringLength(20)]
        public string SicilNo { get; set; }

        [Required]
        public DateTime IseBaslamaTarihi { get; set; }

        [StringLength(50)]
        public string CalismaBolgesi { get; set; }

        [StringLength(20)]
        public string Vardiya { get; set; }

        [Required]
        public bool Aktif { get; set; }
    }
}
