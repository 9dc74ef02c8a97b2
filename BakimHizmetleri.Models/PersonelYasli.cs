/*
 * Join entity that assigns a staff member to an elderly person, with a role title, an active flag
 * and an assignment time. It lets one person have many carers and one carer many people.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BakimHizmetleri.Models
{
    public class PersonelYasli
    {
        [Key]
        public int Id { get; set; }

        [Required]
        public int YasliId { get; set; }
        [ForeignKey("YasliId")]
        public virtual Yasli Yasli { get; set; }

        [Required]
        public int PersonelId { get; set; }
        [ForeignKey("PersonelId")]
        public virtual Personel Personel { get; set; }

        /// <summary>
        /// Stored per assignment, so it can differ from the staff member's own Personel.Unvan.
        /// </summary>
        [Required]
        [StringLength(50)]
        public string Unvan { get; set; } // Doktor, Hemşire, Bakıcı, vb.

        /// <summary>
        /// Taken from the local clock when the object is constructed.
        /// </summary>
        public DateTime AtamaTarihi { get; set; } = DateTime.Now;
        public bool Aktif { get; set; } = true;
    }
}
