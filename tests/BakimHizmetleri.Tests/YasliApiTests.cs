/*
 * Integration tests for the elder, detail, priority and appointment endpoints of the API, plus
 * direct calls to `PersonelAtamaService` and the unit of work resolved from the API host. The
 * static helpers `YeniYasli`, `YasliEkle` and `DetayEkle` are shared with `SiteTests`. `YasliEkle`
 * and `DetayEkle` post a record and read it back, because the create calls are not used to return
 * an ID. Many tests pin down the priority scoring by asserting exact score and category pairs for
 * given age, mobility, living status and detail fields. Scheduling tests check visit counts per
 * title, the next-Monday start, daily capacity, and partial saving when one appointment insert
 * fails.
 */
using System.Net;
using System.Net.Http.Json;
using BakimHizmetleri.Data.Repository;
using BakimHizmetleri.Data.Repository.IRepository;
using BakimHizmetleri.Models;
using BakimHizmetleri.Models.DTOS.RandevuDto;
using BakimHizmetleri.Models.DTOS.YasliDetayDto;
using BakimHizmetleri.Models.DTOS.YasliDto;
using BakimHizmetleri.Models.DTOS.YasliOncelikDto;
using BakimHizmetleri.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace BakimHizmetleri.Tests
{
    [Collection("app")]
    public class YasliApiTests
    {
        private readonly AppFixture _app;
        private readonly HttpClient _client;

        public YasliApiTests(AppFixture app)
        {
            _app = app;
            _client = app.Client;
        }

        /// <summary>
        /// The birth date is `yas` years and ten more days ago, so the elder has already had this
        /// year's birthday and is exactly `yas` years old; for example, 70 gives age 70. The
        /// identity number comes from `AppFixture.YeniTc`, and `YasliEkle` later searches by it.
        /// </summary>
        public static YasliCreateDto YeniYasli(int yas = 70, string hareket = "Tam Mobil", string yasam = "Ailesiyle") => new YasliCreateDto
        {
            TCKimlikNo = AppFixture.YeniTc(),
            Ad = "Mehmet",
            Soyad = "Demir",
            DogumTarihi = DateTime.Today.AddYears(-yas).AddDays(-10),
            Cinsiyet = "E",
            Telefon = "05321234567",
            Adres = "Moda Caddesi No 5, Kadıköy",
            YakinAdiSoyadi = "Ali Demir",
            YakinTelefon = "05329876543",
            YasamDurumu = yasam,
            HareketDurumu = hareket
        };

        public static async Task<int> YasliEkle(HttpClient client, YasliCreateDto dto)
        {
            (await client.PostAsJsonAsync("api/yasli", dto)).EnsureSuccessStatusCode();
            // The create call is not used for the new ID. Instead the record is found by
            // identity-number search, and `Single` throws unless exactly one active elder matches.
            var bulunan = await client.GetFromJsonAsync<List<YasliListDto>>($"api/yasli/search?q={dto.TCKimlikNo}");
            return bulunan.Single().YasliId;
        }

        private Task<int> YasliEkle(YasliCreateDto dto) => YasliEkle(_client, dto);

        public static async Task<YasliDetayDto> DetayEkle(HttpClient client, YasliDetayCreateDto dto)
        {
            (await client.PostAsJsonAsync("api/yaslidetay", dto)).EnsureSuccessStatusCode();
            // `Single` assumes the elder has exactly one detail record, so calling this twice for
            // the same elder would throw.
            return (await client.GetFromJsonAsync<List<YasliDetayDto>>($"api/yaslidetay/yasli/{dto.YasliId}")).Single();
        }

        private Task<YasliDetayDto> DetayEkle(YasliDetayCreateDto dto) => DetayEkle(_client, dto);

        /// <summary>
        /// Sends no body and reads the response as a priority DTO without checking the status code.
        /// </summary>
        private async Task<YasliOncelikDto> HesaplaVeKaydet(int yasliId) =>
            await (await _client.PostAsync($"api/yaslioncelik/hesapla-ve-kaydet/{yasliId}", null)).Content.ReadFromJsonAsync<YasliOncelikDto>();

        /// <summary>
        /// Resolves `T` from a new DI scope on the API host, so scoped services such as
        /// `PersonelAtamaService` get their own database context.
        /// </summary>
        private T Servis<T>() => _app.Api.Services.CreateScope().ServiceProvider.GetRequiredService<T>();

        [Fact]
        public async Task GetAll_ComputesAndSavesMissingPriority()
        {
            // An 86-year-old, dependent elder living alone, with a Diyabet detail written straight
            // to the database, so no priority is stored yet.
            var id = await YasliEkle(YeniYasli(86, "Bağımlı", "Yalnız"));
            using (var db = _app.Db())
            {
                db.Add(new YasliDetay { YasliId = id, Diyabet = true });
                await db.SaveChangesAsync();
            }

            var liste = await _client.GetFromJsonAsync<List<YasliListDto>>("api/yasli");

            // Listing all elders must compute the missing priority, giving category 3 here, and
            // store it with score 9.
            Assert.Equal(3, liste.Single(y => y.YasliId == id).Kategori);
            using var kontrol = _app.Db();
            Assert.Equal(9, (await kontrol.Set<YasliOncelik>().SingleAsync(o => o.YasliId == id)).OncelikPuan);
        }

        [Fact]
        public async Task GetById_CarriesDetailAndAssessments()
        {
            var id = await YasliEkle(YeniYasli());
            await DetayEkle(new YasliDetayCreateDto { YasliId = id, KOAH = true });

            var yasli = await _client.GetFromJsonAsync<YasliDto>($"api/yasli/{id}");

            Assert.Equal("Mehmet Demir", yasli.AdSoyad);
            Assert.True(yasli.YasliDetay.KOAH);
            // Adding the detail created exactly one priority assessment, which the single-elder
            // response must include.
            Assert.Single(yasli.Oncelikler);
        }

        [Fact]
        public async Task Add_RefusesBadInputAndUsedTc()
        {
            var bos = YeniYasli();
            bos.Ad = "";
            var yanit = await _client.PostAsJsonAsync("api/yasli", bos);
            Assert.Equal(HttpStatusCode.BadRequest, yanit.StatusCode);
            // An empty first name is rejected with 400, and the body carries the validation
            // message.
            Assert.Contains("Ad zorunludur", await yanit.Content.ReadAsStringAsync());

            var dto = YeniYasli();
            await YasliEkle(dto);
            var ayniTc = YeniYasli();
            ayniTc.TCKimlikNo = dto.TCKimlikNo;
            // A second elder with an already used identity number must be refused. The search then
            // confirms that only the first one was stored.
            Assert.False((await _client.PostAsJsonAsync("api/yasli", ayniTc)).IsSuccessStatusCode);
            Assert.Single(await _client.GetFromJsonAsync<List<YasliListDto>>($"api/yasli/search?q={dto.TCKimlikNo}"));
        }

        [Fact]
        public async Task Update_ChangesStoredFields()
        {
            var dto = YeniYasli();
            var id = await YasliEkle(dto);
            dto.Soyad = "Yildiz";
            dto.YasamDurumu = "Yalnız";
            (await _client.PutAsJsonAsync($"api/yasli/{id}", dto)).EnsureSuccessStatusCode();

            var yasli = await _client.GetFromJsonAsync<YasliDto>($"api/yasli/{id}");
            // Compares both changed fields at once as a tuple.
            Assert.Equal(("Yildiz", "Yalnız"), (yasli.Soyad, yasli.YasamDurumu));
        }

        [Fact]
        public async Task Delete_RemovesFromListsOnly()
        {
            var dto = YeniYasli();
            var id = await YasliEkle(dto);
            (await _client.DeleteAsync($"api/yasli/{id}")).EnsureSuccessStatusCode();

            // Deletion is soft. The elder disappears from the list and from search, but the row
            // remains with `Aktif` false.
            Assert.DoesNotContain(await _client.GetFromJsonAsync<List<YasliListDto>>("api/yasli"), y => y.YasliId == id);
            Assert.Empty(await _client.GetFromJsonAsync<List<YasliListDto>>($"api/yasli/search?q={dto.TCKimlikNo}"));
            using var db = _app.Db();
            Assert.False((await db.Yaslilar.FindAsync(id)).Aktif);
        }

        [Fact]
        public async Task Search_IgnoresCaseOfNames_MatchesTcAndPhoneAsTyped()
        {
            var dto = YeniYasli();
            dto.Soyad = "Zq" + Guid.NewGuid().ToString("N")[..6];
            // The relative's name contains the surname followed by a lower-case "x". Searching for
            // the surname plus "X" can then only match through a case-insensitive search on that
            // name.
            dto.YakinAdiSoyadi = "Yakin " + dto.Soyad + "x";
            var id = await YasliEkle(dto);

            async Task<bool> Bulur(string q) =>
                (await _client.GetFromJsonAsync<List<YasliListDto>>($"api/yasli/search?q={Uri.EscapeDataString(q)}")).Any(y => y.YasliId == id);

            Assert.True(await Bulur(dto.Soyad.ToUpperInvariant()));
            Assert.True(await Bulur(dto.Soyad + "X"));
            // A seven-character slice from the middle of the identity number must match, so the
            // identity number is searched by substring.
            Assert.True(await Bulur(dto.TCKimlikNo[2..9]));
            // An empty query matches every active elder, including this one.
            Assert.True(await Bulur(""));
            Assert.False(await Bulur(dto.Soyad + "yok"));
        }

        [Fact]
        public async Task Istatistikler_CountActiveByLivingAndMobility()
        {
            var yasam = "Y-" + Guid.NewGuid().ToString("N")[..8];
            var hareket = "H-" + Guid.NewGuid().ToString("N")[..8];
            // Totals are read before and after, so elders left by other tests do not affect the
            // checks.
            var genelOnce = await _client.GetFromJsonAsync<YasliIstatistikDto>("api/yasli/istatistik/genel");
            await YasliEkle(YeniYasli(70, hareket, yasam));
            var silinen = await YasliEkle(YeniYasli(70, hareket, yasam));
            // Of the two elders with the same unique statuses, one is deleted. Per-status counts
            // include only active elders (1), while the general total rises by 2 and the inactive
            // count by 1.
            await _client.DeleteAsync($"api/yasli/{silinen}");

            Assert.Equal(1, (await _client.GetFromJsonAsync<Dictionary<string, int>>("api/yasli/istatistik/yasam"))[yasam]);
            Assert.Equal(1, (await _client.GetFromJsonAsync<Dictionary<string, int>>("api/yasli/istatistik/hareket"))[hareket]);
            var genel = await _client.GetFromJsonAsync<YasliIstatistikDto>("api/yasli/istatistik/genel");
            Assert.Equal(genelOnce.ToplamYasliSayisi + 2, genel.ToplamYasliSayisi);
            Assert.Equal(genelOnce.PasifYasliSayisi + 1, genel.PasifYasliSayisi);
        }

        [Fact]
        public async Task OtomatikAtama_GivesEachTitleAndAppointmentsFromNextMonday()
        {
            foreach (var unvan in new[] { "Doktor", "Hemşire", "Ev Hizmeti" })
                (await _client.PostAsJsonAsync("api/personel", PersonelApiTests.YeniPersonel(unvan))).EnsureSuccessStatusCode();
            using (var db = _app.Db())
                await db.Personeller.ExecuteUpdateAsync(s => s.SetProperty(p => p.GunlukKapasite, 1000));
            var id = await YasliEkle(YeniYasli());

            (await _client.PostAsync("api/yasli/otomatik-atama", null)).EnsureSuccessStatusCode();

            // Next Monday, strictly after today. On a Wednesday (3) this gives 1 − 3 + 7 = 5 days
            // ahead. On a Sunday (0) it gives 1 − 0 + 7 − 7 = 1 day ahead. On a Monday it gives 7
            // days, so today itself is never used.
            var pazartesi = DateTime.Today.AddDays((int)DayOfWeek.Monday - (int)DateTime.Today.DayOfWeek + 7 - (DateTime.Today.DayOfWeek == DayOfWeek.Sunday ? 7 : 0));
            var randevular = await _client.GetFromJsonAsync<List<RandevuDto>>($"api/yasli/{id}/randevular");
            // Each title yields its own appointment type, "<title> Ziyareti". They are compared
            // sorted and without duplicates.
            Assert.Equal(new[] { "Doktor Ziyareti", "Ev Hizmeti Ziyareti", "Hemşire Ziyareti" }, randevular.Select(r => r.RandevuTuru).Distinct().Order());
            Assert.Equal(pazartesi, randevular.Min(r => r.RandevuTarihi));
            Assert.All(randevular, r => Assert.Equal("Planlandı", r.Durum));
        }

        [Theory]
        [InlineData(4, 7, 3, 7)]
        [InlineData(1, 30, 30, 14)]
        public async Task Haftalik_VisitIntervalFollowsTitleAndCategory(int kategori, int doktor, int hemsire, int evHizmeti)
        {
            var (id, yasli) = await UnvanlarVeYasli(kategori);
            // The week start is the first day of month number `kategori`. April (4) has 30 days
            // and January (1) has 31.
            var haftaBasi = new DateTime(2031, kategori, 1);

            await Servis<PersonelAtamaService>().HaftalikOtomatikAtamaAsync(new[] { yasli }, haftaBasi);

            var randevular = await _client.GetFromJsonAsync<List<RandevuDto>>($"api/yasli/{id}/randevular");
            var gunSayisi = DateTime.DaysInMonth(2031, kategori);
            foreach (var (tur, aralik) in new[] { ("Doktor", doktor), ("Hemşire", hemsire), ("Ev Hizmeti", evHizmeti) })
                Assert.Equal((gunSayisi - 1) / aralik + 1, randevular.Count(r => r.RandevuTuru == tur + " Ziyareti"));
        }

        private async Task<(int, Yasli)> UnvanlarVeYasli(int kategori)
        {
            foreach (var unvan in new[] { "Doktor", "Hemşire", "Ev Hizmeti" })
                (await _client.PostAsJsonAsync("api/personel", PersonelApiTests.YeniPersonel(unvan))).EnsureSuccessStatusCode();
            var id = await YasliEkle(YeniYasli());
            // An in-memory elder that carries only the ID and one assessment with the given
            // category, which is all the scheduling service is given here.
            return (id, new Yasli { YasliId = id, YasliOncelikler = { new YasliOncelik { OncelikKategorisi = kategori } } });
        }

        [Fact]
        public async Task Haftalik_ConsecutiveWeeksOfAMonth_PlanNoVisitTwice()
        {
            var (id, yasli) = await UnvanlarVeYasli(4);

            await Servis<PersonelAtamaService>().HaftalikOtomatikAtamaAsync(new[] { yasli }, new DateTime(2034, 5, 1));
            // The second run starts one week later in the same month. Doctor visits stay on days
            // 1, 8, 15, 22 and 29, and no pair of type and date may appear twice.
            await Servis<PersonelAtamaService>().HaftalikOtomatikAtamaAsync(new[] { yasli }, new DateTime(2034, 5, 8));

            var randevular = await _client.GetFromJsonAsync<List<RandevuDto>>($"api/yasli/{id}/randevular");
            Assert.Equal(new[] { 1, 8, 15, 22, 29 }, randevular.Where(r => r.RandevuTuru == "Doktor Ziyareti").Select(r => r.RandevuTarihi.Day).Order());
            Assert.Equal(randevular.Count, randevular.Select(r => (r.RandevuTuru, r.RandevuTarihi)).Distinct().Count());
        }

        [Fact]
        public async Task Haftalik_FailedAppointment_LaterOnesSaved_RunReportsFailure()
        {
            var (id, yasli) = await UnvanlarVeYasli(4);
            using var db = _app.Db();
            // A temporary check constraint makes the database reject any appointment on the eighth
            // day of the month being planned. The constraint is dropped in `finally` so that other
            // tests are not affected.
            await db.Database.ExecuteSqlRawAsync("ALTER TABLE \"Randevular\" ADD CONSTRAINT test_tarih CHECK (\"RandevuTarihi\" <> '2033-03-08')");
            try
            {
                // The run must report the failed insert as `InvalidOperationException`, not stop
                // silently.
                await Assert.ThrowsAsync<InvalidOperationException>(() => Servis<PersonelAtamaService>().HaftalikOtomatikAtamaAsync(new[] { yasli }, new DateTime(2033, 3, 1)));
            }
            finally
            {
                await db.Database.ExecuteSqlRawAsync("ALTER TABLE \"Randevular\" DROP CONSTRAINT test_tarih");
            }

            var randevular = await _client.GetFromJsonAsync<List<RandevuDto>>($"api/yasli/{id}/randevular");
            // Of the five weekly doctor visits (days 1, 8, 15, 22, 29), only the one on the 8th is
            // lost, leaving 4. Nurse visits every three days in a 31-day month fall on 1, 4, …,
            // 31, never on the 8th, so all 11 remain. Appointments after the failure were still
            // saved.
            Assert.Equal(4, randevular.Count(r => r.RandevuTuru == "Doktor Ziyareti"));
            Assert.Equal(11, randevular.Count(r => r.RandevuTuru == "Hemşire Ziyareti"));
        }

        [Fact]
        public async Task YasliyaPersonelAta_KeepsDailyCapacityAndOnePerTitlePerDay()
        {
            // A unique title means the one staff member created below is the only candidate, so
            // the outcome depends on that person's own limits.
            var unvan = "Unvan-" + Guid.NewGuid().ToString("N")[..8];
            (await _client.PostAsJsonAsync("api/personel", PersonelApiTests.YeniPersonel(unvan))).EnsureSuccessStatusCode();
            var gun = new DateTime(2032, 5, 3);
            var servis = Servis<PersonelAtamaService>();
            var yaslilar = new List<Yasli>();
            for (int i = 0; i < 4; i++)
                yaslilar.Add(new Yasli { YasliId = await YasliEkle(YeniYasli()) });

            Assert.NotNull(await servis.YasliyaPersonelAtaAsync(yaslilar[0], unvan, gun));
            // A second assignment for the same elder, title and day returns null: at most one per
            // title per day.
            Assert.Null(await servis.YasliyaPersonelAtaAsync(yaslilar[0], unvan, gun));
            Assert.NotNull(await servis.YasliyaPersonelAtaAsync(yaslilar[1], unvan, gun));
            Assert.NotNull(await servis.YasliyaPersonelAtaAsync(yaslilar[2], unvan, gun));
            // The fourth elder on the same day gets null because the staff member's daily
            // capacity, which this test expects to be three, is used up. The next day the elder is
            // assigned again.
            Assert.Null(await servis.YasliyaPersonelAtaAsync(yaslilar[3], unvan, gun));
            Assert.NotNull(await servis.YasliyaPersonelAtaAsync(yaslilar[3], unvan, gun.AddDays(1)));
        }

        [Fact]
        public async Task GetByYasAraligi_CountsWholeYearsFromToday()
        {
            Task<int> Dogumlu(DateTime tarih)
            {
                var dto = YeniYasli();
                dto.DogumTarihi = tarih;
                return YasliEkle(dto);
            }
            var tam65 = await Dogumlu(DateTime.Today.AddYears(-65));
            var neredeyse65 = await Dogumlu(DateTime.Today.AddYears(-65).AddDays(1));
            var neredeyse71 = await Dogumlu(DateTime.Today.AddYears(-71).AddDays(1));

            // `GetByYasAraligi(65, 70)` counts completed years as of today, inclusive at both
            // ends. Someone turning 65 today is in. Someone turning 71 tomorrow is still 70 and
            // in. Someone turning 65 tomorrow is 64 and out.
            var bulunan = (await Servis<IUnitOfWork>().Yasli.GetByYasAraligi(65, 70)).Select(y => y.YasliId).ToList();

            Assert.Contains(tam65, bulunan);
            Assert.Contains(neredeyse71, bulunan);
            Assert.DoesNotContain(neredeyse65, bulunan);
        }

        [Fact]
        public async Task Detay_ListOfOneElder_EmptyWithoutDetail()
        {
            var id = await YasliEkle(YeniYasli());
            // An elder without a detail gets an empty list, not an error.
            Assert.Empty(await _client.GetFromJsonAsync<List<YasliDetayDto>>($"api/yaslidetay/yasli/{id}"));

            var detay = await DetayEkle(new YasliDetayCreateDto { YasliId = id, Ilaclar = "Aspirin" });
            Assert.Equal("Aspirin", detay.Ilaclar);
        }

        [Fact]
        public async Task DetayEkle_ComputesAndSavesPriority()
        {
            var id = await YasliEkle(YeniYasli(86, "Bağımlı", "Yalnız"));
            var detay = await DetayEkle(new YasliDetayCreateDto { YasliId = id, Diyabet = true, Hipertansiyon = true, BeslenmeDurumu = "Yutma Güçlüğü" });

            var oncelik = (await _client.GetFromJsonAsync<List<YasliOncelikDto>>("api/yaslioncelik")).Single(o => o.YasliId == id);
            // Adding a detail recomputes the priority at once. Age 86, dependent, living alone,
            // Diyabet, Hipertansiyon and swallowing difficulty give score 12, category 4. The
            // assessment is linked to the new detail.
            Assert.Equal((12, 4, detay.ID), (oncelik.OncelikPuan, oncelik.OncelikKategorisi, oncelik.YasliDetayId));
        }

        [Fact]
        public async Task DetayGuncelle_AnswersRecordAndUpdatesPriority()
        {
            var id = await YasliEkle(YeniYasli());
            var detay = await DetayEkle(new YasliDetayCreateDto { YasliId = id, Kanser = true });
            var guncel = new YasliDetayUpdateDto { ID = detay.ID, YasliId = id, Kanser = true, Demans = true, BeyinFonksiyonDurumu = "Demans" };

            // The update answers with the updated record itself, read here as a detail DTO.
            var yanit = await (await _client.PutAsJsonAsync($"api/yaslidetay/{detay.ID}", guncel)).Content.ReadFromJsonAsync<YasliDetayDto>();

            Assert.Equal((id, true), (yanit.YasliId, yanit.Demans));
            var oncelik = (await _client.GetFromJsonAsync<List<YasliOncelikDto>>("api/yaslioncelik")).Single(o => o.YasliId == id);
            // With the default age 70, fully mobile and living with family, Kanser plus Demans and
            // a Demans brain status score 6, which falls in category 2.
            Assert.Equal((6, 2), (oncelik.OncelikPuan, oncelik.OncelikKategorisi));
        }

        [Fact]
        public async Task DetaySil_RemovesRecordKeepsAssessment()
        {
            var id = await YasliEkle(YeniYasli());
            var detay = await DetayEkle(new YasliDetayCreateDto { YasliId = id, Diyabet = true });

            (await _client.DeleteAsync($"api/yaslidetay/{detay.ID}")).EnsureSuccessStatusCode();

            Assert.Empty(await _client.GetFromJsonAsync<List<YasliDetayDto>>($"api/yaslidetay/yasli/{id}"));
            // Deleting the detail keeps the assessment but clears its link to the detail.
            Assert.Null((await _client.GetFromJsonAsync<List<YasliOncelikDto>>("api/yaslioncelik")).Single(o => o.YasliId == id).YasliDetayId);
        }

        [Fact]
        public async Task DetayIstatistikleri_CountBrainNutritionAndIllness()
        {
            var beyin = "B-" + Guid.NewGuid().ToString("N")[..8];
            var beslenme = "S-" + Guid.NewGuid().ToString("N")[..8];
            var once = await _client.GetFromJsonAsync<Dictionary<string, int>>("api/yaslidetay/istatistik/hastalik");
            await DetayEkle(new YasliDetayCreateDto { YasliId = await YasliEkle(YeniYasli()), Kanser = true, BeyinFonksiyonDurumu = beyin, BeslenmeDurumu = beslenme });

            Assert.Equal(1, (await _client.GetFromJsonAsync<Dictionary<string, int>>("api/yaslidetay/istatistik/beyin"))[beyin]);
            Assert.Equal(1, (await _client.GetFromJsonAsync<Dictionary<string, int>>("api/yaslidetay/istatistik/beslenme"))[beslenme]);
            // Illness counts are compared against the value before the insert, because other tests
            // also add Kanser details.
            Assert.Equal(once["Kanser"] + 1, (await _client.GetFromJsonAsync<Dictionary<string, int>>("api/yaslidetay/istatistik/hastalik"))["Kanser"]);
        }

        [Fact]
        public async Task DetayArama_ByIllnessNutritionBrainAndDisability()
        {
            var beyin = "B-" + Guid.NewGuid().ToString("N")[..8];
            var beslenme = "S-" + Guid.NewGuid().ToString("N")[..8];
            var detay = await DetayEkle(new YasliDetayCreateDto
            {
                YasliId = await YasliEkle(YeniYasli()), KOAH = true, BeyinFonksiyonDurumu = beyin, BeslenmeDurumu = beslenme,
                EngellilikRaporuVar = true, EngellilikOrani = 55
            });

            async Task<bool> Bulur(string yol) =>
                (await _client.GetFromJsonAsync<List<YasliDetayDto>>("api/yaslidetay/arama/" + yol)).Any(d => d.ID == detay.ID);

            Assert.True(await Bulur("hastalik/KOAH"));
            // The illness segment is matched against the illness the detail has, so "kanser" does
            // not find a KOAH detail.
            Assert.False(await Bulur("hastalik/kanser"));
            // An illness name the search does not know still answers with an empty list.
            Assert.Empty(await _client.GetFromJsonAsync<List<YasliDetayDto>>("api/yaslidetay/arama/hastalik/grip"));
            Assert.True(await Bulur("beslenme/" + beslenme));
            Assert.True(await Bulur("beyin/" + beyin));
            Assert.True(await Bulur("engelli/true"));
            Assert.False(await Bulur("engelli/false"));
            // A minimum and maximum of 55 both find the rate of 55, so the rate range includes its
            // bounds. 56–100 excludes it.
            Assert.True(await Bulur("engellilikorani?min=55&max=55"));
            Assert.False(await Bulur("engellilikorani?min=56&max=100"));
        }

        [Fact]
        public async Task Oncelikler_ListsAssessments()
        {
            var id = await YasliEkle(YeniYasli());
            await HesaplaVeKaydet(id);
            // Each call stores a new assessment rather than replacing the previous one, so two
            // calls leave two rows.
            await HesaplaVeKaydet(id);

            Assert.Equal(2, (await _client.GetFromJsonAsync<List<YasliOncelikDto>>("api/yaslioncelik")).Count(o => o.YasliId == id));
        }

        [Fact]
        public async Task OncelikPuanAraligi_IncludesBothBounds()
        {
            var id = await YasliEkle(YeniYasli(86, "Tam Bağımlı", "Yalnız"));
            await HesaplaVeKaydet(id);

            // Without a detail, age 86, fully dependent and living alone scores 8 (see the
            // reduced-scoring data). A range of 8 to 8 must include it, so both bounds are
            // inclusive.
            Assert.Contains(await Servis<IUnitOfWork>().YasliOncelik.GetByOncelikPuanAraligi(8, 8), o => o.YasliId == id);
        }

        [Fact]
        public async Task HesaplaVeKaydet_SavesScoreCategoryAndExplanation()
        {
            var id = await YasliEkle(YeniYasli(81, "Destekli"));
            await DetayEkle(new YasliDetayCreateDto { YasliId = id, KalpHastaligi = true });

            var oncelik = await HesaplaVeKaydet(id);

            // Age 81, supported mobility and the default living status with a heart-disease detail
            // score 5, category 2. The explanation names each contributing item with its points.
            Assert.Equal((5, 2), (oncelik.OncelikPuan, oncelik.OncelikKategorisi));
            Assert.Contains("Kalp Hastalığı (+1)", oncelik.Aciklama);
            // The next assessment is scheduled 30 days from today. Only the date part is compared.
            Assert.Equal(DateTime.Today.AddDays(30), oncelik.BirSonrakiDegerlendirmeTarihi.Value.Date);
        }

        /// <summary>
        /// Full scoring, with a detail record, for elders of the default age, mobility and living
        /// status. Four illnesses give 4. Adding a disability report with no rate gives 5, while a
        /// report with rate 0 adds nothing (Diyabet alone stays at 1). With Demans, Kanser and a
        /// special diet, a rate of 40 gives 7 and a rate of 70 gives 8. Categories rise from 1 to 4
        /// as the score grows.
        /// </summary>
        public static IEnumerable<object[]> TamPuanlama => new[]
        {
            new object[] { new YasliDetayCreateDto { Diyabet = true, Hipertansiyon = true, KalpHastaligi = true, KOAH = true }, 4, 1 },
            new object[] { new YasliDetayCreateDto { Diyabet = true, Hipertansiyon = true, KalpHastaligi = true, KOAH = true, EngellilikRaporuVar = true }, 5, 2 },
            new object[] { new YasliDetayCreateDto { Diyabet = true, EngellilikRaporuVar = true, EngellilikOrani = 0 }, 1, 1 },
            new object[] { new YasliDetayCreateDto { Demans = true, Kanser = true, EngellilikRaporuVar = true, EngellilikOrani = 40, BeslenmeDurumu = "Özel Diyet" }, 7, 2 },
            new object[] { new YasliDetayCreateDto { Demans = true, Kanser = true, EngellilikRaporuVar = true, EngellilikOrani = 70, BeslenmeDurumu = "Özel Diyet" }, 8, 3 },
            new object[] { new YasliDetayCreateDto { Demans = true, Kanser = true, Diyabet = true, EngellilikRaporuVar = true, EngellilikOrani = 70, BeyinFonksiyonDurumu = "Alzheimer" }, 10, 3 },
            new object[] { new YasliDetayCreateDto { Demans = true, Kanser = true, Diyabet = true, EngellilikRaporuVar = true, EngellilikOrani = 70, BeyinFonksiyonDurumu = "Demans", BeslenmeDurumu = "Yutma Güçlüğü" }, 12, 4 },
        };

        /// <summary>
        /// Each data row is one detail record together with the score and category it must produce.
        /// </summary>
        [Theory]
        [MemberData(nameof(TamPuanlama))]
        public async Task Puan_FullScoringBands(YasliDetayCreateDto detay, int puan, int kategori)
        {
            detay.YasliId = await YasliEkle(YeniYasli());
            await DetayEkle(detay);

            var oncelik = await HesaplaVeKaydet(detay.YasliId);

            Assert.Equal((puan, kategori), (oncelik.OncelikPuan, oncelik.OncelikKategorisi));
        }

        /// <summary>
        /// Reduced scoring, without a detail record, uses other bands than full scoring: a score of
        /// 8 is category 4 here, but category 3 in the full-scoring data.
        /// </summary>
        [Theory]
        [InlineData(86, "Tam Bağımlı", "Yalnız", 8, 4)]
        [InlineData(80, "Kısmi Bağımlı", "Ailesiyle", 4, 2)]
        [InlineData(76, "Bağımlı", "Yalnız", 3, 2)]
        [InlineData(81, "Tam Mobil", "Ailesiyle", 2, 1)]
        public async Task Puan_ReducedScoringWithoutDetail(int yas, string hareket, string yasam, int puan, int kategori)
        {
            var oncelik = await HesaplaVeKaydet(await YasliEkle(YeniYasli(yas, hareket, yasam)));

            Assert.Equal((puan, kategori), (oncelik.OncelikPuan, oncelik.OncelikKategorisi));
        }

        [Fact]
        public async Task Randevular_ListsAppointments()
        {
            var id = await YasliEkle(YeniYasli());
            (await _client.PostAsJsonAsync("api/personel", PersonelApiTests.YeniPersonel())).EnsureSuccessStatusCode();
            using (var db = _app.Db())
            {
                db.Randevular.Add(new Randevu { YasliId = id, PersonelId = db.Personeller.First().PersonelId, RandevuTarihi = new DateTime(2030, 1, 2), RandevuTuru = "Fizik Tedavi", Durum = "Planlandı" });
                await db.SaveChangesAsync();
            }

            var randevular = await _client.GetFromJsonAsync<List<RandevuDto>>("api/randevu");

            Assert.Contains(randevular, r => r.YasliId == id && r.RandevuTuru == "Fizik Tedavi");
        }
    }
}
