/*
 * Exercises the staff API end to end through the in-memory host and the shared test database, and
 * checks PasswordHelper directly. Every test adds to the same database, so records get unique
 * emails and identity numbers, filters are narrowed to a freshly made region, and counts are
 * compared as before-and-after differences. YeniPersonel builds a valid create request. Ekle posts
 * it and reads the saved record back by email. IlkGirisYapmis also completes the first login, so
 * ordinary login can be tested.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using BakimHizmetleri.Models.DTOS.PersonelDto;
using BakimHizmetleri.Models.Helpers;
using Microsoft.EntityFrameworkCore;

namespace BakimHizmetleri.Tests
{
    [Collection("app")]
    public class PersonelApiTests
    {
        private readonly AppFixture _app;
        private readonly HttpClient _client;

        public PersonelApiTests(AppFixture app)
        {
            _app = app;
            _client = app.Client;
        }

        /// <summary>
        /// Each call gets a new identity number and a random email, so repeated calls never hit the
        /// API's duplicate checks.
        /// </summary>
        public static PersonelCreateDto YeniPersonel(string unvan = "Doktor", string bolge = "Kadıköy") => new PersonelCreateDto
        {
            TCKimlikNo = AppFixture.YeniTc(),
            Ad = "Ayşe",
            Soyad = "Kaya",
            DogumTarihi = new DateTime(1985, 3, 1),
            Cinsiyet = "K",
            Telefon = "05551112233",
            Email = Guid.NewGuid().ToString("N") + "@ornek.com",
            Adres = "Kadıköy, İstanbul",
            Unvan = unvan,
            UzmanlikAlani = "Geriatri",
            IseBaslamaTarihi = new DateTime(2020, 1, 1),
            CalismaBolgesi = bolge,
            Vardiya = "Gündüz",
            GeciciSifre = "Gecici123"
        };

        public static async Task<PersonelDto> Ekle(HttpClient client, PersonelCreateDto dto)
        {
            (await client.PostAsJsonAsync("api/personel", dto)).EnsureSuccessStatusCode();
            // The create response body is not used. The saved record, with its id and generated
            // SicilNo, is read back through the email lookup.
            return await client.GetFromJsonAsync<PersonelDto>($"api/personel/email/{dto.Email}");
        }

        private Task<PersonelDto> Ekle(PersonelCreateDto dto) => Ekle(_client, dto);

        private Task<HttpResponseMessage> Giris(string email, string sifre) =>
            _client.PostAsJsonAsync("api/personel/login", new PersonelLoginDto { Email = email, Sifre = sifre });

        private async Task<PersonelCreateDto> IlkGirisYapmis(string sifre = "Yeni12345")
        {
            var dto = YeniPersonel();
            // The temporary password from the create request is what first-login expects as
            // GeciciSifre.
            await Ekle(dto);
            (await _client.PostAsJsonAsync("api/personel/first-login", new PersonelFirstLoginDto { Email = dto.Email, GeciciSifre = dto.GeciciSifre, YeniSifre = sifre })).EnsureSuccessStatusCode();
            return dto;
        }

        [Fact]
        public async Task Create_ThenList_ShowsStaffWithGeneratedSicilNo()
        {
            var dto = YeniPersonel();
            var response = await _client.PostAsJsonAsync("api/personel", dto);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);

            var liste = await _client.GetFromJsonAsync<List<PersonelListDto>>("api/personel");
            var kayit = Assert.Single(liste, p => p.Email == dto.Email);
            // The pattern checks a "D" prefix followed by five digits, which are a two-digit year
            // and then a three-digit number.
            Assert.Matches(@"^D\d{2}\d{3}$", kayit.SicilNo);
            using var db = _app.Db();
            var personel = await db.Personeller.SingleAsync(p => p.Email == dto.Email);
            // The stored hash is the base64 of 16 salt bytes followed by a PBKDF2-SHA256 key of
            // 600000 iterations and 32 bytes. The slice [16..] skips the salt prefix before the
            // key is compared.
            Assert.NotEqual(dto.GeciciSifre, personel.SifreHash);
            Assert.True(PasswordHelper.VerifyPassword(dto.GeciciSifre, personel.SifreHash, personel.Salt));
            Assert.Equal(Rfc2898DeriveBytes.Pbkdf2(dto.GeciciSifre, Convert.FromBase64String(personel.Salt), 600000, HashAlgorithmName.SHA256, 32),
                Convert.FromBase64String(personel.SifreHash)[16..]);
        }

        [Fact]
        public async Task SicilNo_TakesTitlePrefixYearAndNextNumber()
        {
            // Two-digit year, for example 2025 gives "25". Characters 1 and 2 of SicilNo must
            // equal it.
            var yil = (DateTime.Now.Year % 100).ToString("D2");
            var ilk = await Ekle(YeniPersonel("Sosyal Hizmet Uzmanı"));
            var ikinci = await Ekle(YeniPersonel("Sosyal Hizmet Uzmanı"));
            var diger = await Ekle(YeniPersonel("Bakıcı"));

            Assert.StartsWith("S" + yil, ilk.SicilNo);
            // Everything after the prefix letter and the year is the running number. The second
            // staff member with the same title gets exactly one more than the first.
            Assert.Equal(int.Parse(ilk.SicilNo[3..]) + 1, int.Parse(ikinci.SicilNo[3..]));
            Assert.StartsWith("P" + yil, diger.SicilNo);
        }

        [Fact]
        public async Task Filter_AppliesEachCriterion()
        {
            // A region name unique to this test keeps every filter result limited to the two
            // records added here.
            var bolge = "Bölge-" + Guid.NewGuid().ToString("N")[..8];
            var genc = YeniPersonel("Hemşire", bolge);
            var yasli = YeniPersonel("Doktor", bolge);
            yasli.DogumTarihi = new DateTime(1960, 1, 1);
            yasli.Vardiya = "Gece";
            await Ekle(genc);
            await Ekle(yasli);

            async Task<List<string>> Filtre(string sorgu) =>
                (await _client.GetFromJsonAsync<List<PersonelListDto>>($"api/personel/filter?CalismaBolgesi={bolge}&{sorgu}")).Select(p => p.Email).ToList();

            // The default birth date of 1985 keeps genc below 60, and 1960 puts yasli above 50.
            // Each bound therefore selects exactly one record.
            Assert.Equal(new[] { yasli.Email }, await Filtre("MinYas=60"));
            Assert.Equal(new[] { genc.Email }, await Filtre("MaxYas=50"));
            Assert.Equal(new[] { genc.Email }, await Filtre("Unvan=Hemşire"));
            Assert.Equal(new[] { yasli.Email }, await Filtre("Vardiya=Gece"));
            Assert.Equal(new[] { yasli.Email }, await Filtre("SearchTerm=" + yasli.TCKimlikNo));
            // Both records are active, so filtering on inactive staff must return nothing.
            Assert.Empty(await Filtre("Aktif=false"));
        }

        [Fact]
        public async Task Filter_AgeBoundsCountTheBirthdayItself()
        {
            var bolge = "Bölge-" + Guid.NewGuid().ToString("N")[..8];
            var dto = YeniPersonel("Doktor", bolge);
            // The birthday falls on today, so the age is exactly 30. Both MinYas=30 and MaxYas=30
            // must include the record, and 31 and 29 must exclude it.
            dto.DogumTarihi = DateTime.Today.AddYears(-30);
            await Ekle(dto);

            Assert.Single(await _client.GetFromJsonAsync<List<PersonelListDto>>($"api/personel/filter?CalismaBolgesi={bolge}&MinYas=30"));
            Assert.Empty(await _client.GetFromJsonAsync<List<PersonelListDto>>($"api/personel/filter?CalismaBolgesi={bolge}&MinYas=31"));
            Assert.Empty(await _client.GetFromJsonAsync<List<PersonelListDto>>($"api/personel/filter?CalismaBolgesi={bolge}&MaxYas=29"));
            Assert.Single(await _client.GetFromJsonAsync<List<PersonelListDto>>($"api/personel/filter?CalismaBolgesi={bolge}&MaxYas=30"));
        }

        [Fact]
        public async Task GetById_Email_And_Tc_FindTheSameStaff()
        {
            var dto = YeniPersonel();
            var personel = await Ekle(dto);

            Assert.Equal(dto.Email, (await _client.GetFromJsonAsync<PersonelDto>($"api/personel/{personel.PersonelId}")).Email);
            Assert.Equal(personel.PersonelId, (await _client.GetFromJsonAsync<PersonelDto>($"api/personel/tc/{dto.TCKimlikNo}")).PersonelId);
        }

        [Fact]
        public async Task Istatistikler_CountNewStaff()
        {
            // Other tests add staff to the same database, so the test compares counts before and
            // after one addition.
            var once = await _client.GetFromJsonAsync<PersonelIstatistikDto>("api/personel/istatistikler");
            var dto = YeniPersonel("Psikolog");
            dto.Cinsiyet = "E";
            await Ekle(dto);
            var sonra = await _client.GetFromJsonAsync<PersonelIstatistikDto>("api/personel/istatistikler");

            Assert.Equal(once.ToplamPersonelSayisi + 1, sonra.ToplamPersonelSayisi);
            Assert.Equal(once.ErkekPersonelSayisi + 1, sonra.ErkekPersonelSayisi);
            // GetValueOrDefault treats a title missing from the first result as 0.
            Assert.Equal(once.UnvanDagilimi.GetValueOrDefault("Psikolog") + 1, sonra.UnvanDagilimi["Psikolog"]);
        }

        [Fact]
        public async Task Create_RefusesDuplicateEmailOrTc_AndSavesNothing()
        {
            var dto = YeniPersonel();
            await Ekle(dto);
            // The total is taken after the original is saved, so an unchanged count shows that
            // neither duplicate was stored.
            var sayi = (await _client.GetFromJsonAsync<List<PersonelListDto>>("api/personel")).Count;

            var ayniEmail = YeniPersonel();
            ayniEmail.Email = dto.Email;
            var ayniTc = YeniPersonel();
            ayniTc.TCKimlikNo = dto.TCKimlikNo;
            Assert.False((await _client.PostAsJsonAsync("api/personel", ayniEmail)).IsSuccessStatusCode);
            Assert.False((await _client.PostAsJsonAsync("api/personel", ayniTc)).IsSuccessStatusCode);

            Assert.Equal(sayi, (await _client.GetFromJsonAsync<List<PersonelListDto>>("api/personel")).Count);
        }

        [Fact]
        public async Task Update_ChangesStoredFields()
        {
            var p = await Ekle(YeniPersonel());
            var guncel = new PersonelUpdateDto
            {
                PersonelId = p.PersonelId, TCKimlikNo = p.TCKimlikNo, Ad = p.Ad, Soyad = "Demir", DogumTarihi = p.DogumTarihi,
                Cinsiyet = p.Cinsiyet, Telefon = p.Telefon, Email = p.Email, Adres = p.Adres, Unvan = p.Unvan,
                UzmanlikAlani = "Dahiliye", SicilNo = p.SicilNo, IseBaslamaTarihi = p.IseBaslamaTarihi,
                CalismaBolgesi = "Moda", Vardiya = "Gece", Aktif = true
            };
            (await _client.PutAsJsonAsync($"api/personel/{p.PersonelId}", guncel)).EnsureSuccessStatusCode();

            var sonra = await _client.GetFromJsonAsync<PersonelDto>($"api/personel/{p.PersonelId}");
            Assert.Equal(("Demir", "Dahiliye", "Moda"), (sonra.Soyad, sonra.UzmanlikAlani, sonra.CalismaBolgesi));
            // An update must also stamp GuncellemeTarihi.
            Assert.NotNull(sonra.GuncellemeTarihi);
        }

        [Fact]
        public async Task Delete_IsSoft()
        {
            var p = await Ekle(YeniPersonel());
            (await _client.DeleteAsync($"api/personel/{p.PersonelId}")).EnsureSuccessStatusCode();

            // The record is still returned by id after deletion. It is only marked inactive and
            // given a leaving date.
            var sonra = await _client.GetFromJsonAsync<PersonelDto>($"api/personel/{p.PersonelId}");
            Assert.False(sonra.Aktif);
            Assert.NotNull(sonra.IstenAyrilmaTarihi);
        }

        [Fact]
        public async Task FirstLogin_SetsOwnPassword_Once()
        {
            var dto = await IlkGirisYapmis("Yeni12345");

            Assert.Equal(HttpStatusCode.OK, (await Giris(dto.Email, "Yeni12345")).StatusCode);
            // After first login the temporary password stops working.
            Assert.Equal(HttpStatusCode.Unauthorized, (await Giris(dto.Email, dto.GeciciSifre)).StatusCode);

            // IlkGirisYapmis requires a success status, so the API answers the weak-password first
            // login with one. The next two asserts show the account is still waiting for first
            // login.
            var zayif = await IlkGirisYapmis("zayif");
            Assert.Equal(HttpStatusCode.Unauthorized, (await Giris(zayif.Email, "zayif")).StatusCode);
            Assert.Contains("İlk giriş", await (await Giris(zayif.Email, zayif.GeciciSifre)).Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Login_RefusesBeforeFirstLogin_WrongPassword_AndDeleted_StoresLastLogin()
        {
            var yeni = YeniPersonel();
            await Ekle(yeni);
            // Until first login, the temporary password is refused with a message asking for the
            // first login.
            var once = await Giris(yeni.Email, yeni.GeciciSifre);
            Assert.Equal(HttpStatusCode.Unauthorized, once.StatusCode);
            Assert.Contains("İlk giriş", await once.Content.ReadAsStringAsync());

            var dto = await IlkGirisYapmis("Yeni12345");
            Assert.Equal(HttpStatusCode.Unauthorized, (await Giris(dto.Email, "Yanlis12345")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await Giris(dto.Email, "Yeni12345")).StatusCode);
            // A successful login stores SonGirisTarihi.
            var p = await _client.GetFromJsonAsync<PersonelDto>($"api/personel/email/{dto.Email}");
            Assert.NotNull(p.SonGirisTarihi);

            // Deleted staff can no longer log in with a password that worked before.
            await _client.DeleteAsync($"api/personel/{p.PersonelId}");
            Assert.Equal(HttpStatusCode.Unauthorized, (await Giris(dto.Email, "Yeni12345")).StatusCode);
        }

        [Fact]
        public async Task SifreGuncelle_ChecksOldPasswordAndStrength()
        {
            var dto = await IlkGirisYapmis("Yeni12345");
            var id = (await _client.GetFromJsonAsync<PersonelDto>($"api/personel/email/{dto.Email}")).PersonelId;

            // The password-change responses are ignored. Each outcome is judged by whether the new
            // password then logs in.
            Task Guncelle(string eski, string yeni) => _client.PostAsJsonAsync("api/personel/sifre-guncelle",
                new PersonelSifreGuncelleDto { PersonelId = id, EskiSifre = eski, YeniSifre = yeni });

            // A wrong old password and a weak new password must each leave the password unchanged.
            await Guncelle("Yanlis12345", "Baska12345");
            Assert.Equal(HttpStatusCode.Unauthorized, (await Giris(dto.Email, "Baska12345")).StatusCode);
            await Guncelle("Yeni12345", "zayifsifre");
            Assert.Equal(HttpStatusCode.Unauthorized, (await Giris(dto.Email, "zayifsifre")).StatusCode);
            await Guncelle("Yeni12345", "Baska12345");
            Assert.Equal(HttpStatusCode.OK, (await Giris(dto.Email, "Baska12345")).StatusCode);
        }

        [Fact]
        public async Task SifreSifirla_TokenSetsNewPasswordOnce()
        {
            var dto = await IlkGirisYapmis("Yeni12345");
            (await _client.PostAsJsonAsync("api/personel/sifre-sifirla", new PersonelSifreSifirlaDto { Email = dto.Email })).EnsureSuccessStatusCode();
            string token;
            // The API does not return the reset token, so it is read from the stored row.
            using (var db = _app.Db())
                token = (await db.Personeller.SingleAsync(p => p.Email == dto.Email)).SifreSifirlamaToken;
            Assert.NotNull(token);

            Task Onayla(string sifre) => _client.PostAsJsonAsync("api/personel/sifre-sifirla-onay",
                new PersonelSifreSifirlaOnayDto { Token = token, YeniSifre = sifre });
            // The same token is used twice. Only the first use may take effect, as the two logins
            // below show.
            await Onayla("Sifirla123");
            await Onayla("Tekrar1234");

            Assert.Equal(HttpStatusCode.OK, (await Giris(dto.Email, "Sifirla123")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await Giris(dto.Email, "Tekrar1234")).StatusCode);
        }

        [Fact]
        public async Task Lists_HoldValuesOfActiveStaffOnly()
        {
            var bolge = "Bölge-" + Guid.NewGuid().ToString("N")[..8];
            // A region used only by a deleted staff member must not appear in the lookup lists.
            var silinen = await Ekle(YeniPersonel("Doktor", bolge + "-eski"));
            await _client.DeleteAsync($"api/personel/{silinen.PersonelId}");
            var dto = YeniPersonel("Doktor", bolge);
            await Ekle(dto);

            var bolgeler = await _client.GetFromJsonAsync<List<string>>("api/personel/bolgeler");
            Assert.Contains(bolge, bolgeler);
            Assert.DoesNotContain(bolge + "-eski", bolgeler);
            Assert.Contains("Doktor", await _client.GetFromJsonAsync<List<string>>("api/personel/unvanlar"));
            Assert.Contains("Gündüz", await _client.GetFromJsonAsync<List<string>>("api/personel/vardiyalar"));
        }

        [Fact]
        public async Task Exists_HonourExcludeId()
        {
            var p = await Ekle(YeniPersonel());

            Assert.True(await _client.GetFromJsonAsync<bool>($"api/personel/email-exists/{p.Email}"));
            // excludeId leaves the given record out of the check, so a record's own email,
            // identity number or SicilNo does not count as taken when it is edited.
            Assert.False(await _client.GetFromJsonAsync<bool>($"api/personel/email-exists/{p.Email}?excludeId={p.PersonelId}"));
            Assert.True(await _client.GetFromJsonAsync<bool>($"api/personel/tc-exists/{p.TCKimlikNo}"));
            Assert.False(await _client.GetFromJsonAsync<bool>($"api/personel/tc-exists/{p.TCKimlikNo}?excludeId={p.PersonelId}"));
            Assert.True(await _client.GetFromJsonAsync<bool>($"api/personel/sicil-exists/{p.SicilNo}"));
            Assert.False(await _client.GetFromJsonAsync<bool>($"api/personel/sicil-exists/{p.SicilNo}?excludeId={p.PersonelId}"));
        }
    }

    public class PasswordHelperTests
    {
        /// <summary>
        /// The rows cover each rule once: no uppercase letter, no lowercase letter, no digit, seven
        /// characters, and null.
        /// </summary>
        [Theory]
        [InlineData("Abcdefg1", true)]
        [InlineData("abcdefg1", false)]
        [InlineData("ABCDEFG1", false)]
        [InlineData("Abcdefgh", false)]
        [InlineData("Abcdef1", false)]
        [InlineData(null, false)]
        public void IsStrongPassword_NeedsEightCharsUpperLowerDigit(string sifre, bool beklenen)
        {
            Assert.Equal(beklenen, PasswordHelper.IsStrongPassword(sifre));
        }

        [Fact]
        public void VerifyPassword_TakesHashesStoredWithEarlierSha1Constants()
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            // Builds a hash in the other layout: 16 salt bytes followed by a PBKDF2-SHA1 key of
            // 10000 iterations and 20 bytes.
            var eski = Convert.ToBase64String(salt.Concat(Rfc2898DeriveBytes.Pbkdf2("Gecici123", salt, 10000, HashAlgorithmName.SHA1, 20)).ToArray());

            Assert.True(PasswordHelper.VerifyPassword("Gecici123", eski, Convert.ToBase64String(salt)));
            Assert.False(PasswordHelper.VerifyPassword("Gecici124", eski, Convert.ToBase64String(salt)));
        }

        [Fact]
        public void ResetToken_ValidFor24Hours()
        {
            // A missing expiry time is never valid. The window counts back from now, so 23 hours
            // ago is inside 24 hours and 25 hours ago is outside.
            Assert.False(PasswordHelper.IsPasswordResetTokenValid(null));
            Assert.True(PasswordHelper.IsPasswordResetTokenValid(DateTime.Now.AddHours(-23)));
            Assert.False(PasswordHelper.IsPasswordResetTokenValid(DateTime.Now.AddHours(-25)));
            // The second argument widens the window. With 48 hours, a token from 25 hours ago is
            // accepted.
            Assert.True(PasswordHelper.IsPasswordResetTokenValid(DateTime.Now.AddHours(-25), 48));
        }
    }
}
