/*
 * End-to-end tests that drive the site's pages through an in-memory HTTP client and check the
 * rendered HTML. Records are created through the API client or written straight into the database
 * with `_app.Db()`, then looked up by page URL. Each test makes its records unique, usually with a
 * random surname, region or type, so that text checks against shared pages only match its own
 * rows. Form posts go through `Gonder`, which first loads the form so the antiforgery cookie and
 * token travel together. Helpers from `YasliApiTests` and `PersonelApiTests` supply the request
 * models and API calls.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using BakimHizmetleri.Models;
using BakimHizmetleri.Models.DTOS.PersonelDto;
using BakimHizmetleri.Models.DTOS.YasliDetayDto;
using BakimHizmetleri.Models.DTOS.YasliDto;

namespace BakimHizmetleri.Tests
{
    /// <summary>
    /// Each page of the site, run through the API in memory.
    /// </summary>
    [Collection("app")]
    public class SiteTests
    {
        /// <summary>
        /// Tests in the "app" collection share one `AppFixture`, and xUnit does not run them in
        /// parallel with each other, so the database fills up across tests.
        /// </summary>
        private readonly AppFixture _app;
        /// <summary>
        /// Client for the API host, used to seed data and to check state after a page action.
        /// </summary>
        private readonly HttpClient _api;
        /// <summary>
        /// Client for the site host. A `WebApplicationFactory` client keeps cookies and follows
        /// redirects by default. A post that redirects after saving therefore ends on the page it
        /// was sent to, and the result is 200.
        /// </summary>
        private readonly HttpClient _site;

        public SiteTests(AppFixture app)
        {
            _app = app;
            _api = app.Client;
            _site = app.Site.CreateClient();
        }

        /// <summary>
        /// Fails the test on any status other than 200. The body is HTML-decoded so that
        /// entity-encoded characters, such as Turkish letters or quotes, compare equal to the plain
        /// strings in the assertions.
        /// </summary>
        private async Task<string> Sayfa(string url)
        {
            var yanit = await _site.GetAsync(url);
            Assert.Equal(HttpStatusCode.OK, yanit.StatusCode);
            return WebUtility.HtmlDecode(await yanit.Content.ReadAsStringAsync());
        }

        /// <summary>Opens the form page, then posts its fields with the form's antiforgery token.</summary>
        private async Task<string> Gonder(string url, Dictionary<string, string> alanlar)
        {
            var form = await Sayfa(url);
            // Uses the token's hidden-input markup exactly as rendered. The GET above also set the
            // matching antiforgery cookie on `_site`, which is why the form must be loaded before
            // posting.
            alanlar["__RequestVerificationToken"] = Regex.Match(form, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            var yanit = await _site.PostAsync(url, new FormUrlEncodedContent(alanlar));
            // Validation failures re-render the form with status 200 as well, so callers tell
            // success from failure by the text in the returned page.
            Assert.Equal(HttpStatusCode.OK, yanit.StatusCode);
            return WebUtility.HtmlDecode(await yanit.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Keys match the model property names, so model binding fills the same fields the API DTO
        /// carries. Dates use yyyy-MM-dd, the format an HTML date input posts.
        /// </summary>
        private static Dictionary<string, string> YasliFormu(YasliCreateDto d) => new()
        {
            ["TCKimlikNo"] = d.TCKimlikNo, ["Ad"] = d.Ad, ["Soyad"] = d.Soyad, ["DogumTarihi"] = d.DogumTarihi.ToString("yyyy-MM-dd"),
            ["Cinsiyet"] = d.Cinsiyet, ["Telefon"] = d.Telefon, ["Adres"] = d.Adres, ["YakinAdiSoyadi"] = d.YakinAdiSoyadi,
            ["YakinTelefon"] = d.YakinTelefon, ["YasamDurumu"] = d.YasamDurumu, ["HareketDurumu"] = d.HareketDurumu
        };

        private static Dictionary<string, string> PersonelFormu(PersonelCreateDto d) => new()
        {
            ["TCKimlikNo"] = d.TCKimlikNo, ["Ad"] = d.Ad, ["Soyad"] = d.Soyad, ["DogumTarihi"] = d.DogumTarihi.ToString("yyyy-MM-dd"),
            ["Cinsiyet"] = d.Cinsiyet, ["Telefon"] = d.Telefon, ["Email"] = d.Email, ["Adres"] = d.Adres, ["Unvan"] = d.Unvan,
            ["UzmanlikAlani"] = d.UzmanlikAlani, ["IseBaslamaTarihi"] = d.IseBaslamaTarihi.ToString("yyyy-MM-dd"),
            ["CalismaBolgesi"] = d.CalismaBolgesi, ["Vardiya"] = d.Vardiya, ["GeciciSifre"] = d.GeciciSifre
        };

        /// <summary>
        /// An elder request with a random surname, for example "Sq" plus eight hex characters. This
        /// keeps `Contains` checks on list and search pages from matching rows left by other tests.
        /// </summary>
        private static YasliCreateDto Yasli()
        {
            var dto = YasliApiTests.YeniYasli();
            dto.Soyad = "Sq" + Guid.NewGuid().ToString("N")[..8];
            return dto;
        }

        private async Task<(YasliCreateDto, int)> YasliEkle()
        {
            var dto = Yasli();
            // Goes through the API rather than the site form, so the test only exercises the page
            // it is about.
            return (dto, await YasliApiTests.YasliEkle(_api, dto));
        }

        private async Task<int> DetayEkle(int yasliId, string beyin) =>
            (await YasliApiTests.DetayEkle(_api, new YasliDetayCreateDto { YasliId = yasliId, BeyinFonksiyonDurumu = beyin })).ID;

        private Task<PersonelDto> PersonelEkle(string bolge = "Kadıköy") =>
            PersonelApiTests.Ekle(_api, PersonelApiTests.YeniPersonel("Doktor", bolge));

        [Fact]
        public async Task YasliListesi_AndSearch()
        {
            var (dto, _) = await YasliEkle();

            // The root page lists elders. Search is given the lower-cased surname, so it must find
            // the row regardless of case.
            Assert.Contains(dto.Soyad, await Sayfa("/"));
            Assert.Contains(dto.Soyad, await Sayfa($"/Yasli/Search?q={dto.Soyad.ToLowerInvariant()}"));
        }

        [Fact]
        public async Task YasliDetaylari()
        {
            var (dto, id) = await YasliEkle();
            // "Mehmet" is the first name `YasliApiTests.YeniYasli` always sets.
            Assert.Contains($"Mehmet {dto.Soyad}", await Sayfa($"/Yasli/Details/{id}"));
        }

        [Fact]
        public async Task YasliEkle_ShowsMessageOfEmptyField_ThenSaves()
        {
            var dto = Yasli();
            var alanlar = YasliFormu(dto);
            // Blanking a required field must re-show the form with the validation message instead
            // of saving.
            alanlar["Ad"] = "";
            Assert.Contains("Ad zorunludur", await Gonder("/Yasli/Create", alanlar));

            // A fresh field dictionary is needed because the previous one was altered. The page
            // after a successful save lists the new surname.
            var liste = await Gonder("/Yasli/Create", YasliFormu(dto));
            Assert.Contains(dto.Soyad, liste);
        }

        [Fact]
        public async Task YasliDuzenle()
        {
            var (dto, id) = await YasliEkle();
            // The edit form must be pre-filled with the stored surname as an input value.
            Assert.Contains($"value=\"{dto.Soyad}\"", await Sayfa($"/Yasli/Edit/{id}"));

            var alanlar = YasliFormu(dto);
            // A three-digit phone breaks the 11-digit rule and yields the message below. The
            // record stays unchanged until the valid post that follows.
            alanlar["Telefon"] = "123";
            Assert.Contains("Telefon 0 ile başlayıp 11 haneli olmalıdır", await Gonder($"/Yasli/Edit/{id}", alanlar));
            dto.Soyad += "yeni";
            Assert.Contains(dto.Soyad, await Gonder($"/Yasli/Edit/{id}", YasliFormu(dto)));
        }

        [Fact]
        public async Task YasliSil()
        {
            var (dto, id) = await YasliEkle();
            // An empty field set still gets the antiforgery token from `Gonder`. The page the
            // delete leads to must no longer list the elder.
            Assert.DoesNotContain(dto.Soyad, await Gonder($"/Yasli/Delete/{id}", new()));
        }

        [Fact]
        public async Task YasliIstatistikleri()
        {
            var dto = Yasli();
            // A unique living-status value makes the expected count exactly 1, whatever other
            // elders already exist.
            dto.YasamDurumu = "Y-" + Guid.NewGuid().ToString("N")[..8];
            await YasliApiTests.YasliEkle(_api, dto);

            var sayfa = await Sayfa("/Yasli/Istatistikler");
            Assert.Contains($"{dto.YasamDurumu}: 1", sayfa);
            Assert.Contains("toplamYasliSayisi", sayfa);
        }

        [Fact]
        public async Task DetayListesi()
        {
            var (_, id) = await YasliEkle();
            await DetayEkle(id, "Hafif Unutkanlık");
            // The detail list is filtered by the `yasliId` query string.
            Assert.Contains("Hafif Unutkanlık", await Sayfa($"/YasliDetay?yasliId={id}"));
        }

        [Fact]
        public async Task DetaySayfasi()
        {
            var (_, id) = await YasliEkle();
            var detayId = await DetayEkle(id, "Alzheimer");
            Assert.Contains("Alzheimer", await Sayfa($"/YasliDetay/Details/{detayId}"));
        }

        [Fact]
        public async Task DetayEkle_ThenAutomaticAssignment()
        {
            var (_, id) = await YasliEkle();
            // Only the fields given here are posted. The page must confirm both the save and the
            // automatic assignment, and show the posted nutrition value.
            var sayfa = await Gonder($"/YasliDetay/Create?yasliId={id}", new() { ["YasliId"] = id.ToString(), ["Diyabet"] = "true", ["BeslenmeDurumu"] = "Özel Diyet" });

            Assert.Contains("Detay kaydı ve otomatik atama işlemi başarılı!", sayfa);
            Assert.Contains("Özel Diyet", sayfa);
        }

        [Fact]
        public async Task DetayDuzenle()
        {
            var (_, id) = await YasliEkle();
            var detayId = await DetayEkle(id, "Normal");
            var sayfa = await Gonder($"/YasliDetay/Edit/{detayId}", new() { ["ID"] = detayId.ToString(), ["YasliId"] = id.ToString(), ["BeyinFonksiyonDurumu"] = "Demans" });

            Assert.Contains("Demans", sayfa);
            // Relies on the word "Normal" appearing nowhere else on the resulting page, so its
            // absence shows the old value was replaced.
            Assert.DoesNotContain("Normal", sayfa);
        }

        [Fact]
        public async Task DetaySil()
        {
            var (_, id) = await YasliEkle();
            var detayId = await DetayEkle(id, "Silinecek");
            Assert.DoesNotContain("Silinecek", await Gonder($"/YasliDetay/Delete/{detayId}", new()));
            // The API must confirm that no detail is left for the elder, not just that the page
            // stops showing it.
            Assert.Empty(await _api.GetFromJsonAsync<List<YasliDetayDto>>($"api/yaslidetay/yasli/{id}"));
        }

        [Fact]
        public async Task PersonelListesi_FiltersAndStatistics()
        {
            // A unique region isolates `p` in the filtered list. `baska` uses the default region
            // and must be excluded.
            var bolge = "Bölge-" + Guid.NewGuid().ToString("N")[..8];
            var p = await PersonelEkle(bolge);
            var baska = await PersonelEkle();

            var sayfa = await Sayfa($"/Personel?bolge={bolge}");
            Assert.Contains(p.SicilNo, sayfa);
            Assert.DoesNotContain(baska.SicilNo, sayfa);
            // The filter drop-down must keep the chosen region selected after the page loads.
            Assert.Contains($"<option value=\"{bolge}\" selected=\"selected\">", sayfa);
            Assert.Contains("Toplam ", sayfa);
        }

        [Fact]
        public async Task PersonelDetaylari()
        {
            var p = await PersonelEkle();
            Assert.Contains(p.Email, await Sayfa($"/Personel/Details/{p.PersonelId}"));
        }

        [Fact]
        public async Task PagesOfMissingRecords_AnswerNotFound()
        {
            // 999999 is used as an ID no test creates. All nine combinations of section and action
            // must answer 404 rather than an error or an empty page.
            foreach (var sayfa in new[] { "Personel", "Yasli", "YasliDetay" })
                foreach (var eylem in new[] { "Details", "Edit", "Delete" })
                    Assert.Equal(HttpStatusCode.NotFound, (await _site.GetAsync($"/{sayfa}/{eylem}/999999")).StatusCode);
        }

        [Fact]
        public async Task PersonelEkle_FromForm()
        {
            var dto = PersonelApiTests.YeniPersonel();
            Assert.Contains(dto.Email, await Gonder("/Personel/Create", PersonelFormu(dto)));
        }

        [Fact]
        public async Task PersonelDuzenle()
        {
            var p = await PersonelEkle();
            // Field values come from a newly generated staff request, but the key and identity
            // fields are overwritten with `p`'s values so the edit targets the existing record.
            // The temporary password is not part of the edit post.
            var alanlar = PersonelFormu(PersonelApiTests.YeniPersonel());
            alanlar.Remove("GeciciSifre");
            alanlar["PersonelId"] = p.PersonelId.ToString();
            alanlar["TCKimlikNo"] = p.TCKimlikNo;
            alanlar["SicilNo"] = p.SicilNo;
            alanlar["Aktif"] = "true";

            Assert.Contains(alanlar["Email"], await Gonder($"/Personel/Edit/{p.PersonelId}", alanlar));
        }

        [Fact]
        public async Task PersonelSil()
        {
            var p = await PersonelEkle();
            await Gonder($"/Personel/Delete/{p.PersonelId}", new());
            // Deleting a staff member only marks them inactive: the API still returns the record,
            // with `Aktif` false.
            Assert.False((await _api.GetFromJsonAsync<PersonelDto>($"api/personel/{p.PersonelId}")).Aktif);
        }

        [Fact]
        public async Task PersonelArama()
        {
            var p = await PersonelEkle();
            var sayfa = await Sayfa($"/Personel/Search?q={p.SicilNo}");
            Assert.Contains(p.Email, sayfa);
            // Two rows are expected: the table's header row plus the single staff member whose
            // registry number matches.
            Assert.Equal(2, Regex.Matches(sayfa, "<tr>").Count);
        }

        [Fact]
        public async Task PersonelinYaslilari()
        {
            var p = await PersonelEkle();
            var (dto, id) = await YasliEkle();
            using (var db = _app.Db())
            {
                // The same staff–elder link is inserted twice directly in the database. The page
                // must still list the elder only once.
                db.PersonelYasli.Add(new PersonelYasli { PersonelId = p.PersonelId, YasliId = id, Unvan = "Doktor" });
                db.PersonelYasli.Add(new PersonelYasli { PersonelId = p.PersonelId, YasliId = id, Unvan = "Doktor" });
                await db.SaveChangesAsync();
            }

            var sayfa = await Sayfa($"/Personel/YasliListesi/{p.PersonelId}");
            Assert.Single(Regex.Matches(sayfa, dto.Soyad));
        }

        [Fact]
        public async Task PersonelIstatistikleri()
        {
            var p = await PersonelEkle("Bölge-" + Guid.NewGuid().ToString("N")[..8]);
            var sayfa = await Sayfa("/Personel/Istatistikler");
            Assert.Contains("toplamPersonelSayisi", sayfa);
            // A unique region means the statistics page must show a count of 1 for it.
            Assert.Contains($"{p.CalismaBolgesi}: 1", sayfa);
        }

        [Fact]
        public async Task Randevular_AllByElderAndByStaff()
        {
            var p = await PersonelEkle();
            var (_, id) = await YasliEkle();
            var (_, baskaId) = await YasliEkle();
            // A unique appointment type lets the assertions detect this one appointment on shared
            // list pages.
            var tur = "Tür-" + Guid.NewGuid().ToString("N")[..8];
            using (var db = _app.Db())
            {
                db.Randevular.Add(new Randevu { YasliId = id, PersonelId = p.PersonelId, RandevuTarihi = new DateTime(2030, 2, 3), RandevuTuru = tur, Durum = "Planlandı" });
                await db.SaveChangesAsync();
            }

            Assert.Contains(tur, await Sayfa("/Randevu"));
            Assert.Contains(tur, await Sayfa($"/Randevu?yasliId={id}"));
            // `baskaId` has no appointments, so filtering by that elder must hide the seeded one.
            // Filtering by the staff member must show it.
            Assert.DoesNotContain(tur, await Sayfa($"/Randevu?yasliId={baskaId}"));
            Assert.Contains(tur, await Sayfa($"/Randevu?personelId={p.PersonelId}"));
        }
    }
}
