/*
 * Manages staff (Personel) records: read lookups mapped to DTOs, account creation with a generated
 * registry number, updates, soft deletion, password change and reset, and the two-stage login
 * flow. Every repository access goes through the shared unit of work's Personel repository, and
 * every method that changes data ends with UpdateAsync or AddAsync followed by SaveAsync. Lookups
 * return null when no record matches. Most mutating methods return false both for a missing record
 * and for any exception, while CreateAsync and LoginAsync throw InvalidOperationException instead.
 * A new account starts with IlkGirisYapildi false, so FirstLoginAsync must succeed before
 * LoginAsync accepts that account.
 */
using BakimHizmetleri.Data.Repository.IRepository;
using BakimHizmetleri.Models;
using BakimHizmetleri.Models.DTOS.PersonelDto;
using BakimHizmetleri.Models.Helpers; // Helper namespace
using BakimHizmetleri.Services.IServices;

namespace BakimHizmetleri.Services
{
    public class PersonelService : IPersonelService
    {
        /// <summary>
        /// Sole dependency; each read and write in this class goes through its Personel repository
        /// and SaveAsync.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public PersonelService(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Passes a default-constructed filter to the same repository query as
        /// GetAllWithFilterAsync, so the result is whatever that query yields when no filter field
        /// is set.
        /// </summary>
        public async Task<List<PersonelListDto>> GetAllAsync()
        {
            // Boş filtre ile personelleri getir
            var filter = new PersonelFilterDto();
            return await _unitOfWork.Personel.GetAllWithFilterAsync(filter);
        }

        public async Task<List<PersonelListDto>> GetAllWithFilterAsync(PersonelFilterDto filter)
        {
            return await _unitOfWork.Personel.GetAllWithFilterAsync(filter);
        }

        /// <summary>
        /// Returns null when no row has this id. Yas is computed from DogumTarihi on every call
        /// rather than read from storage. SifreHash, Salt, the reset token and IlkGirisYapildi are
        /// not copied into the DTO.
        /// </summary>
        public async Task<PersonelDto?> GetByIdAsync(int id)
        {
            var personel = await _unitOfWork.Personel.GetByIdAsync(id);
            if (personel == null) return null;

            // Yas counts whole years, one less while this year's birthday is still ahead.
            return new PersonelDto
            {
                PersonelId = personel.PersonelId,
                TCKimlikNo = personel.TCKimlikNo,
                Ad = personel.Ad,
                Soyad = personel.Soyad,
                DogumTarihi = personel.DogumTarihi,
                Yas = YasliHelper.YasHesapla(personel.DogumTarihi),
                Cinsiyet = personel.Cinsiyet,
                Telefon = personel.Telefon,
                Email = personel.Email,
                Adres = personel.Adres,
                Unvan = personel.Unvan,
                UzmanlikAlani = personel.UzmanlikAlani,
                SicilNo = personel.SicilNo,
                IseBaslamaTarihi = personel.IseBaslamaTarihi,
                CalismaBolgesi = personel.CalismaBolgesi,
                Vardiya = personel.Vardiya,
                Aktif = personel.Aktif,
                IstenAyrilmaTarihi = personel.IstenAyrilmaTarihi,
                AyrilmaNedeni = personel.AyrilmaNedeni,
                KayitTarihi = personel.KayitTarihi,
                GuncellemeTarihi = personel.GuncellemeTarihi,
                SonGirisTarihi = personel.SonGirisTarihi,
                SonGirisIP = personel.SonGirisIP
            };
        }

        /// <summary>
        /// Same mapping as GetByIdAsync, keyed by email; null when the repository finds no match.
        /// </summary>
        public async Task<PersonelDto?> GetByEmailAsync(string email)
        {
            var personel = await _unitOfWork.Personel.GetByEmailAsync(email);
            if (personel == null) return null;

            return new PersonelDto
            {
                PersonelId = personel.PersonelId,
                TCKimlikNo = personel.TCKimlikNo,
                Ad = personel.Ad,
                Soyad = personel.Soyad,
                DogumTarihi = personel.DogumTarihi,
                Yas = YasliHelper.YasHesapla(personel.DogumTarihi),
                Cinsiyet = personel.Cinsiyet,
                Telefon = personel.Telefon,
                Email = personel.Email,
                Adres = personel.Adres,
                Unvan = personel.Unvan,
                UzmanlikAlani = personel.UzmanlikAlani,
                SicilNo = personel.SicilNo,
                IseBaslamaTarihi = personel.IseBaslamaTarihi,
                CalismaBolgesi = personel.CalismaBolgesi,
                Vardiya = personel.Vardiya,
                Aktif = personel.Aktif,
                IstenAyrilmaTarihi = personel.IstenAyrilmaTarihi,
                AyrilmaNedeni = personel.AyrilmaNedeni,
                KayitTarihi = personel.KayitTarihi,
                GuncellemeTarihi = personel.GuncellemeTarihi,
                SonGirisTarihi = personel.SonGirisTarihi,
                SonGirisIP = personel.SonGirisIP
            };
        }

        /// <summary>
        /// Same mapping again, keyed by the TC Kimlik number; null when nothing matches.
        /// </summary>
        public async Task<PersonelDto?> GetByTCKimlikAsync(string tcKimlik)
        {
            var personel = await _unitOfWork.Personel.GetByTCKimlikAsync(tcKimlik);
            if (personel == null) return null;

            return new PersonelDto
            {
                PersonelId = personel.PersonelId,
                TCKimlikNo = personel.TCKimlikNo,
                Ad = personel.Ad,
                Soyad = personel.Soyad,
                DogumTarihi = personel.DogumTarihi,
                Yas = YasliHelper.YasHesapla(personel.DogumTarihi),
                Cinsiyet = personel.Cinsiyet,
                Telefon = personel.Telefon,
                Email = personel.Email,
                Adres = personel.Adres,
                Unvan = personel.Unvan,
                UzmanlikAlani = personel.UzmanlikAlani,
                SicilNo = personel.SicilNo,
                IseBaslamaTarihi = personel.IseBaslamaTarihi,
                CalismaBolgesi = personel.CalismaBolgesi,
                Vardiya = personel.Vardiya,
                Aktif = personel.Aktif,
                IstenAyrilmaTarihi = personel.IstenAyrilmaTarihi,
                AyrilmaNedeni = personel.AyrilmaNedeni,
                KayitTarihi = personel.KayitTarihi,
                GuncellemeTarihi = personel.GuncellemeTarihi,
                SonGirisTarihi = personel.SonGirisTarihi,
                SonGirisIP = personel.SonGirisIP
            };
        }

        /// <summary>
        /// Straight delegation; the statistics are built entirely by the repository.
        /// </summary>
        public async Task<PersonelIstatistikDto> GetIstatistiklerAsync()
        {
            return await _unitOfWork.Personel.GetIstatistiklerAsync();
        }

        /// <summary>
        /// Builds a registry number as prefix letter, two-digit year and a sequence of at least
        /// three digits. Any failure inside, including the give-up case below, is rethrown as
        /// InvalidOperationException carrying only the inner message.
        /// </summary>
        private async Task<string> GenerateSicilNoAsync(string unvan)
        {
            try
            {
                // Ünvana göre prefix belirleme
                var prefix = unvan switch
                {
                    "Doktor" => "D",
                    "Hemşire" => "H",
                    "Fizyoterapist" => "F",
                    "Psikolog" => "P",
                    "Sosyal Hizmet Uzmanı" => "S",
                    _ => "P" // Diğerleri için P
                };

                // Taking the substring from index 2 keeps the last two digits for any four-digit
                // year.
                var year = DateTime.Now.Year.ToString().Substring(2); // 2025 → 25

                // Mevcut sayıyı bul
                var personeller = await _unitOfWork.Personel.GetAllAsync();
                // The starting sequence counts existing records with the same Unvan that already
                // have a SicilNo, plus one; the year plays no part. Example: three Hemşire rows
                // with numbers in 2025 give count 4 and a first candidate of H25004. Titles not in
                // the switch share prefix P with Psikolog but are counted separately, so their
                // candidates can collide, which the loop below resolves.
                var count = personeller.Count(p => p.Unvan == unvan && p.SicilNo != null) + 1;

                // Benzersiz olana kadar dene
                var tryCount = 0;
                // Each candidate is checked against storage; on a clash the sequence moves up by
                // one. D3 is a minimum width, so count 1000 yields four digits, e.g. D251000.
                do
                {
                    var sicilNo = $"{prefix}{year}{count:D3}"; // D25001, H25001, etc.

                    if (!await SicilNoExistsAsync(sicilNo))
                        return sicilNo;

                    count++;
                    // tryCount reaches 1001 only after 1001 candidates have all been taken, and
                    // that is when the method gives up.
                    tryCount++;

                    // Sonsuz döngüyü önle
                    if (tryCount > 1000)
                        throw new InvalidOperationException("Benzersiz SicilNo üretilemedi.");

                } while (true);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Sicil numarası oluşturulurken hata oluştu: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns true on success; every failure is thrown. Checks run in order: email, TC Kimlik,
        /// registry number generation, then temporary password length, so a short password is
        /// rejected only after the registry number has already been generated.
        /// </summary>
        public async Task<bool> CreateAsync(PersonelCreateDto createDto)
        {
            try
            {
                // 1. Email unique kontrolü
                if (await EmailExistsAsync(createDto.Email))
                {
                    // This and every other exception in the block is caught below and rewrapped,
                    // so callers see the message prefixed by the outer text with this exception as
                    // the inner one.
                    throw new InvalidOperationException($"Bu email adresi zaten kullanılıyor: {createDto.Email}");
                }

                // 2. TCKimlikNo unique kontrolü
                if (await TCKimlikExistsAsync(createDto.TCKimlikNo))
                {
                    throw new InvalidOperationException($"Bu TC Kimlik numarası zaten kullanılıyor: {createDto.TCKimlikNo}");
                }

                // 3. SicilNo otomatik üret (generic unique)
                var sicilNo = await GenerateSicilNoAsync(createDto.Unvan);

                // 4. Şifre hash & salt oluştur
                if (string.IsNullOrEmpty(createDto.GeciciSifre) || createDto.GeciciSifre.Length < 8)
                {
                    throw new InvalidOperationException("Geçici şifre en az 8 karakter olmalıdır.");
                }

                // The returned hash and salt are stored together; VerifyPassword later needs both
                // to check a password.
                var (hash, salt) = PasswordHelper.HashPassword(createDto.GeciciSifre);

                // 5. Personel entity'si oluştur
                var personel = new Personel
                {
                    TCKimlikNo = createDto.TCKimlikNo,
                    Ad = createDto.Ad,
                    Soyad = createDto.Soyad,
                    DogumTarihi = createDto.DogumTarihi,
                    Cinsiyet = createDto.Cinsiyet,
                    Telefon = createDto.Telefon,
                    Email = createDto.Email,
                    Adres = createDto.Adres,
                    Unvan = createDto.Unvan,
                    UzmanlikAlani = createDto.UzmanlikAlani,
                    SicilNo = sicilNo,
                    IseBaslamaTarihi = createDto.IseBaslamaTarihi,
                    CalismaBolgesi = createDto.CalismaBolgesi,
                    Vardiya = createDto.Vardiya,
                    SifreHash = hash,
                    Salt = salt,
                    Aktif = true,
                    IlkGirisYapildi = false,
                    AyrilmaNedeni = null, // Mobil için yok
                    KayitTarihi = DateTime.Now
                };

                // The new row is written when SaveAsync runs through the unit of work.
                await _unitOfWork.Personel.AddAsync(personel);
                await _unitOfWork.SaveAsync();

                return true;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Personel oluşturulurken hata oluştu: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Returns false when the id is unknown, when the new email, TC Kimlik or non-empty SicilNo
        /// already belongs to another record, or when any exception occurs; callers cannot tell
        /// these cases apart.
        /// </summary>
        public async Task<bool> UpdateAsync(int id, PersonelUpdateDto updateDto)
        {
            try
            {
                // Passing id as excludeId in the checks below keeps the record from conflicting
                // with its own current values.
                var personel = await _unitOfWork.Personel.GetByIdAsync(id);
                if (personel == null) return false;

                // Email değişikliği varsa unique kontrolü
                if (await EmailExistsAsync(updateDto.Email, id)) return false;

                // TCKimlikNo değişikliği varsa unique kontrolü
                if (await TCKimlikExistsAsync(updateDto.TCKimlikNo, id)) return false;

                // SicilNo değişikliği varsa unique kontrolü
                if (!string.IsNullOrEmpty(updateDto.SicilNo) && await SicilNoExistsAsync(updateDto.SicilNo, id)) return false;

                // Personel bilgilerini güncelle
                personel.TCKimlikNo = updateDto.TCKimlikNo;
                personel.Ad = updateDto.Ad;
                personel.Soyad = updateDto.Soyad;
                personel.DogumTarihi = updateDto.DogumTarihi;
                personel.Cinsiyet = updateDto.Cinsiyet;
                personel.Telefon = updateDto.Telefon;
                personel.Email = updateDto.Email;
                personel.Adres = updateDto.Adres;
                personel.Unvan = updateDto.Unvan;
                personel.UzmanlikAlani = updateDto.UzmanlikAlani;
                // A null or empty SicilNo in the DTO skips the uniqueness check above but is still
                // assigned here, replacing the stored number.
                personel.SicilNo = updateDto.SicilNo;
                personel.IseBaslamaTarihi = updateDto.IseBaslamaTarihi;
                personel.CalismaBolgesi = updateDto.CalismaBolgesi;
                personel.Vardiya = updateDto.Vardiya;
                // Aktif is taken from the DTO, so an update can also reactivate a soft-deleted
                // record.
                personel.Aktif = updateDto.Aktif;
                personel.GuncellemeTarihi = DateTime.Now;

                await _unitOfWork.Personel.UpdateAsync(personel);
                await _unitOfWork.SaveAsync();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Soft delete: the row stays in storage with Aktif false, which makes LoginAsync reject it
        /// and removes it from the active-only queries below. Calling it again on the same record
        /// succeeds and moves IstenAyrilmaTarihi forward.
        /// </summary>
        public async Task<bool> DeleteAsync(int id)
        {
            try
            {
                var personel = await _unitOfWork.Personel.GetByIdAsync(id);
                if (personel == null) return false;

                // Soft delete - AyrilmaNedeni mobil için yok
                personel.Aktif = false;
                personel.IstenAyrilmaTarihi = DateTime.Now;
                personel.GuncellemeTarihi = DateTime.Now;

                await _unitOfWork.Personel.UpdateAsync(personel);
                await _unitOfWork.SaveAsync();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The old password must verify against the stored hash and salt, and the new one must pass
        /// IsStrongPassword; either failure, an unknown id, or an exception returns false without
        /// changing anything.
        /// </summary>
        public async Task<bool> SifreGuncelleAsync(PersonelSifreGuncelleDto sifreDto)
        {
            try
            {
                var personel = await _unitOfWork.Personel.GetByIdAsync(sifreDto.PersonelId);
                if (personel == null) return false;

                if (!PasswordHelper.VerifyPassword(sifreDto.EskiSifre, personel.SifreHash, personel.Salt))
                    return false;

                if (!PasswordHelper.IsStrongPassword(sifreDto.YeniSifre))
                    return false;

                // Both stored values are replaced with the pair returned for the new password.
                var (hash, salt) = PasswordHelper.HashPassword(sifreDto.YeniSifre);
                personel.SifreHash = hash;
                personel.Salt = salt;
                personel.GuncellemeTarihi = DateTime.Now;

                await _unitOfWork.Personel.UpdateAsync(personel);
                await _unitOfWork.SaveAsync();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores a new reset token and its creation time on the matching record; a second request
        /// overwrites the earlier token. Returns false for an unknown email. The token is not
        /// returned by this method.
        /// </summary>
        public async Task<bool> SifreSifirlaAsync(string email)
        {
            try
            {
                var personel = await _unitOfWork.Personel.GetByEmailAsync(email);
                if (personel == null) return false;

                var token = PasswordHelper.GeneratePasswordResetToken();
                personel.SifreSifirlamaToken = token;
                personel.SifreSifirlamaTokenTarihi = DateTime.Now;

                await _unitOfWork.Personel.UpdateAsync(personel);
                await _unitOfWork.SaveAsync();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Completes a reset started by SifreSifirlaAsync. An empty token is refused before any
        /// lookup.
        /// </summary>
        public async Task<bool> SifreSifirlaOnayAsync(PersonelSifreSifirlaOnayDto onayDto)
        {
            try
            {
                if (string.IsNullOrEmpty(onayDto.Token)) return false;

                // Token'ı bulmak için tüm aktif personelleri kontrol et
                var personeller = await _unitOfWork.Personel.GetAktifPersonellerAsync();
                // The token is matched in memory against active staff only, so a deactivated
                // record cannot complete a reset even with a stored token.
                var personel = personeller.FirstOrDefault(p => !string.IsNullOrEmpty(p.SifreSifirlamaToken) && p.SifreSifirlamaToken == onayDto.Token);
                if (personel == null) return false;

                // Validity is decided by the helper from the stored token time and the value 24;
                // an expired token returns false and leaves the token in place.
                if (!PasswordHelper.IsPasswordResetTokenValid(personel.SifreSifirlamaTokenTarihi, 24))
                    return false;

                if (!PasswordHelper.IsStrongPassword(onayDto.YeniSifre))
                    return false;

                var (hash, salt) = PasswordHelper.HashPassword(onayDto.YeniSifre);
                personel.SifreHash = hash;
                personel.Salt = salt;
                // Clearing the token and its time makes each token usable once; a second call with
                // the same token finds no match.
                personel.SifreSifirlamaToken = null;
                personel.SifreSifirlamaTokenTarihi = null;
                personel.GuncellemeTarihi = DateTime.Now;

                await _unitOfWork.Personel.UpdateAsync(personel);
                await _unitOfWork.SaveAsync();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Missing record, inactive account and wrong password all return false. A correct password
        /// on an account whose first login is still pending throws instead, so callers can route
        /// the user to FirstLoginAsync.
        /// </summary>
        public async Task<bool> LoginAsync(PersonelLoginDto loginDto, string ipAddress)
        {
            try
            {
                var personel = await _unitOfWork.Personel.GetByEmailAsync(loginDto.Email);
                if (personel == null) return false;

                if (!personel.Aktif) return false;

                if (!PasswordHelper.VerifyPassword(loginDto.Sifre, personel.SifreHash, personel.Salt))
                    return false;

                // İlk giriş kontrolü
                if (!personel.IlkGirisYapildi)
                {
                    // Caught below and rethrown with the same message and this exception as inner,
                    // so the caller still receives InvalidOperationException.
                    throw new InvalidOperationException("İlk giriş yapılmamış, lütfen geçici şifrenizle ilk giriş yapın.");
                }

                // Giriş bilgilerini güncelle
                personel.SonGirisTarihi = DateTime.Now;
                // Last login time and caller IP are written only after all checks pass.
                personel.SonGirisIP = ipAddress;

                await _unitOfWork.Personel.UpdateAsync(personel);
                await _unitOfWork.SaveAsync();

                return true;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// excludeId lets an update ignore the record being edited; null checks against all
        /// records. The repository decides the match.
        /// </summary>
        public async Task<bool> EmailExistsAsync(string email, int? excludeId = null)
        {
            return await _unitOfWork.Personel.EmailExistsAsync(email, excludeId);
        }

        /// <summary>
        /// Same exclusion rule as EmailExistsAsync, applied to the TC Kimlik number.
        /// </summary>
        public async Task<bool> TCKimlikExistsAsync(string tcKimlik, int? excludeId = null)
        {
            return await _unitOfWork.Personel.TCKimlikExistsAsync(tcKimlik, excludeId);
        }

        /// <summary>
        /// Same exclusion rule, used by both registry number generation and UpdateAsync.
        /// </summary>
        public async Task<bool> SicilNoExistsAsync(string sicilNo, int? excludeId = null)
        {
            return await _unitOfWork.Personel.SicilNoExistsAsync(sicilNo, excludeId);
        }

        /// <summary>
        /// Built from active staff only, de-duplicated and sorted with the default string comparer;
        /// unlike the two lists below, empty titles are not filtered out.
        /// </summary>
        public async Task<List<string>> GetUnvanlarAsync()
        {
            var personeller = await _unitOfWork.Personel.GetAktifPersonellerAsync();
            return personeller.Select(p => p.Unvan).Distinct().OrderBy(u => u).ToList();
        }

        /// <summary>
        /// Skips null or empty regions before de-duplicating, which is why the null-forgiving
        /// operator is used in the projection.
        /// </summary>
        public async Task<List<string>> GetCalismaBolgeleriAsync()
        {
            var personeller = await _unitOfWork.Personel.GetAktifPersonellerAsync();
            return personeller.Where(p => !string.IsNullOrEmpty(p.CalismaBolgesi))
                             .Select(p => p.CalismaBolgesi!)
                             .Distinct()
                             .OrderBy(b => b)
                             .ToList();
        }

        /// <summary>
        /// Same pattern as the region list, applied to shift values.
        /// </summary>
        public async Task<List<string>> GetVardiyalarAsync()
        {
            var personeller = await _unitOfWork.Personel.GetAktifPersonellerAsync();
            return personeller.Where(p => !string.IsNullOrEmpty(p.Vardiya))
                             .Select(p => p.Vardiya!)
                             .Distinct()
                             .OrderBy(v => v)
                             .ToList();
        }

        /// <summary>
        /// Replaces the temporary password and marks the first login done. The temporary password
        /// is verified before the flag is checked, so a wrong password and an already completed
        /// first login both return false.
        /// </summary>
        public async Task<bool> FirstLoginAsync(PersonelFirstLoginDto firstLoginDto)
        {
            try
            {
                var personel = await _unitOfWork.Personel.GetByEmailAsync(firstLoginDto.Email);
                if (personel == null) return false;

                // Geçici şifreyi kontrol et
                if (!PasswordHelper.VerifyPassword(firstLoginDto.GeciciSifre, personel.SifreHash, personel.Salt))
                    return false;

                // İlk giriş zaten yapılmış mı kontrol et
                if (personel.IlkGirisYapildi) return false;

                // Password change and reset ask for a strong password too.
                if (!PasswordHelper.IsStrongPassword(firstLoginDto.YeniSifre))
                    return false;

                // Yeni şifreyi set et
                var (hash, salt) = PasswordHelper.HashPassword(firstLoginDto.YeniSifre);
                personel.SifreHash = hash;
                personel.Salt = salt;
                // Setting this flag is what lets LoginAsync accept the account from now on;
                // further calls to this method return false.
                personel.IlkGirisYapildi = true;
                personel.GuncellemeTarihi = DateTime.Now;

                await _unitOfWork.Personel.UpdateAsync(personel);
                await _unitOfWork.SaveAsync();

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
