/*
 * Input model for registering an elderly person, checked by DataAnnotations before use. Each
 * string field is required and carries length or pattern rules whose Turkish messages go back to
 * the caller. Several rules are stricter than on the Yasli entity: phone numbers here must be
 * exactly 11 digits starting with 0, while the entity only caps Telefon at 20 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BakimHizmetleri.Models.DTOS.YasliDto
{
    public class YasliCreateDto
    {
        /// <summary>
        /// The regex alone already demands exactly 11 digits, so the length rule overlaps it:
        /// "1234567890a" fails only the digit rule, while "123" fails both.
        /// </summary>
        [Required(ErrorMessage = "TC Kimlik Numarası zorunludur")]
        [StringLength(11, MinimumLength = 11, ErrorMessage = "TC Kimlik Numarası 11 karakter olmalıdır")]
        [RegularExpression(@"^\d{11}$", ErrorMessage = "TC Kimlik Numarası sadece rakam olmalıdır")]
        public string TCKimlikNo { get; set; }

        /// <summary>
        /// Required also rejects an empty string, so "" fails here before the 2-character minimum
        /// is checked.
        /// </summary>
        [Required(ErrorMessage = "Ad zorunludur")]
        [StringLength(50, MinimumLength = 2, ErrorMessage = "Ad 2-50 karakter arası olmalıdır")]
        public string Ad { get; set; }

        [Required(ErrorMessage = "Soyad zorunludur")]
        [StringLength(50, MinimumLength = 2, ErrorMessage = "Soyad 2-50 karakter arası olmalıdır")]
        public string Soyad { get; set; }

        [Required(ErrorMessage = "Doğum tarihi zorunludur")]
        public DateTime DogumTarihi { get; set; }

        [Required(ErrorMessage = "Cinsiyet zorunludur")]
        [RegularExpression(@"^[EK]$", ErrorMessage = "Cinsiyet 'E' veya 'K' olmalıdır")]
        public string Cinsiyet { get; set; }

        [Required(ErrorMessage = "Telefon numarası zorunludur")]
        [RegularExpression(@"^0\d{10}$", ErrorMessage = "Telefon 0 ile başlayıp 11 haneli olmalıdır")]
        public string Telefon { get; set; }

        [Required(ErrorMessage = "Adres zorunludur")]
        [StringLength(500, MinimumLength = 10, ErrorMessage = "Adres en az 10 karakter olmalıdır")]
        public string Adres { get; set; }

        [Required(ErrorMessage = "Yakın adı-soyadı zorunludur")]
        [StringLength(100, MinimumLength = 2, ErrorMessage = "Yakın adı-soyadı 2-100 karakter arası olmalıdır")]
        public string YakinAdiSoyadi { get; set; }

        [Required(ErrorMessage = "Yakın telefonu zorunludur")]
        [RegularExpression(@"^0\d{10}$", ErrorMessage = "Yakın telefonu 0 ile başlayıp 11 haneli olmalıdır")]
        public string YakinTelefon { get; set; }

        /// <summary>
        /// Only presence is checked; no set of allowed values is enforced here, though the entity
        /// caps this column at 20 characters.
        /// </summary>
        [Required(ErrorMessage = "Yaşam durumu zorunludur")]
        public string YasamDurumu { get; set; }

        [Required(ErrorMessage = "Hareket durumu zorunludur")]
        public string HareketDurumu { get; set; }
    }
}
