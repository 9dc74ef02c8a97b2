using System;
using System.Security.Cryptography;
using System.Text;

namespace BakimHizmetleri.Models.Helpers
{
    /// <summary>
    /// PBKDF2 hashing with a 16-byte salt and a 32-byte SHA-256 key over 600,000 iterations.
    /// Hashes stored earlier with a 20-byte SHA-1 key over 10,000 iterations are told apart by
    /// their length and still verify with those constants.
    /// </summary>
    public static class PasswordHelper
    {
        private const int SaltSize = 16;
        /// <summary>
        /// 32 bytes is the SHA-256 output size.
        /// </summary>
        private const int HashSize = 32;
        private const int Iterations = 600000;
        // Earlier hashes: SHA-1, the default hash of the Rfc2898DeriveBytes constructor without one
        private const int EskiHashSize = 20;
        private const int EskiIterations = 10000;

        // Şifre hash'leme
        public static (string HashedPassword, string Salt) HashPassword(string password)
        {
            // Null or empty input throws instead of producing a hash.
            if (string.IsNullOrEmpty(password))
                throw new ArgumentException("Şifre boş olamaz");

            // Salt oluştur
            byte[] salt = new byte[SaltSize];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(salt);
            }

            // PBKDF2 ile hash oluştur
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations, HashAlgorithmName.SHA256))
            {
                byte[] hash = pbkdf2.GetBytes(HashSize);

                // Salt ve hash'i birleştir
                byte[] hashBytes = new byte[SaltSize + HashSize];
                // Stored layout: bytes 0–15 hold the salt and bytes 16–47 the key. That is 48
                // bytes, or 64 Base64 characters.
                Array.Copy(salt, 0, hashBytes, 0, SaltSize);
                Array.Copy(hash, 0, hashBytes, SaltSize, HashSize);

                string hashedPassword = Convert.ToBase64String(hashBytes);
                // Returned separately as well. VerifyPassword takes its salt from this value, not
                // from the first 16 bytes of the stored hash.
                string saltString = Convert.ToBase64String(salt);

                return (hashedPassword, saltString);
            }
        }

        // Şifre doğrulama
        public static bool VerifyPassword(string password, string storedHash, string storedSalt)
        {
            // Missing input returns false instead of throwing.
            if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(storedHash) || string.IsNullOrEmpty(storedSalt))
                return false;

            try
            {
                byte[] salt = Convert.FromBase64String(storedSalt);
                byte[] hashBytes = Convert.FromBase64String(storedHash);

                // 36 bytes is a hash stored with the earlier SHA-1 constants
                bool eski = hashBytes.Length == SaltSize + EskiHashSize;
                int hashSize = eski ? EskiHashSize : HashSize;

                // Hash'in hash kısmını al (ilk 16 byte salt, geri kalanı hash)
                byte[] hash = new byte[hashSize];
                // Skips the first SaltSize bytes. A stored hash shorter than 48 bytes (other than
                // an earlier 36-byte one) throws here, and the catch turns that into false.
                Array.Copy(hashBytes, SaltSize, hash, 0, hashSize);

                // Aynı salt ile hash oluştur
                using (var pbkdf2 = eski ? new Rfc2898DeriveBytes(password, salt, EskiIterations) : new Rfc2898DeriveBytes(password, salt, Iterations, HashAlgorithmName.SHA256))
                {
                    byte[] testHash = pbkdf2.GetBytes(hashSize);

                    // Hash'leri karşılaştır
                    for (int i = 0; i < hashSize; i++)
                    {
                        if (hash[i] != testHash[i])
                            return false;
                    }
                }

                // Reached only if all key bytes match.
                return true;
            }
            catch
            {
                // Malformed Base64 or a short hash returns false instead of throwing.
                return false;
            }
        }

        // Güçlü şifre kontrolü
        public static bool IsStrongPassword(string password)
        {
            // Needs at least 8 characters with an uppercase letter, a lowercase letter and a
            // digit. "Abcdefg1" passes, "abcdefg1" fails.
            if (string.IsNullOrEmpty(password) || password.Length < 8)
                return false;

            bool hasUpper = false;
            bool hasLower = false;
            bool hasDigit = false;

            foreach (char c in password)
            {
                // Each character counts toward one class at most. Symbols are allowed but not
                // required.
                if (char.IsUpper(c)) hasUpper = true;
                else if (char.IsLower(c)) hasLower = true;
                else if (char.IsDigit(c)) hasDigit = true;
            }

            return hasUpper && hasLower && hasDigit;
        }

        // Şifre sıfırlama token'ı oluştur
        public static string GeneratePasswordResetToken()
        {
            // 32 random bytes give a 44-character Base64 token, which may contain '+', '/' and
            // '='.
            byte[] tokenBytes = new byte[32];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(tokenBytes);
            }
            return Convert.ToBase64String(tokenBytes);
        }

        // Token geçerlilik kontrolü (24 saat)
        public static bool IsPasswordResetTokenValid(DateTime? tokenTarihi, int maxSaat = 24)
        {
            if (!tokenTarihi.HasValue)
                return false;

            // Compared against local time, so the stored date must be local too. A token exactly
            // 24 hours old still passes, and a future date passes.
            return DateTime.Now.Subtract(tokenTarihi.Value).TotalHours <= maxSaat;
        }
    }
}
