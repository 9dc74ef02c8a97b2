/*
 * Validation attribute for the national id number. It rejects null, then any length other than 11,
 * then any non-digit character, and returns only the first failure it finds.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BakimHizmetleri.Models.Validations
{
    public class TCKimlikAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
                return new ValidationResult("TC Kimlik Numarası Zorunludur");

            // Uses ToString, so non-string values are checked too; for example, a long 12345678901
            // passes.
            string tc = value.ToString();

            // 11 karakter kontrolü
            if (tc.Length != 11)
            {
                return new ValidationResult("TC kimlik numarası 11 karakterden oluşmalıdır");
            }

            // Sadece rakam kontrolü
            if (!tc.All(char.IsDigit))
            {
                return new ValidationResult("TC kimlik numarası sadece rakamlardan oluşmalıdır");
            }

            return ValidationResult.Success;
        }
    }
}
