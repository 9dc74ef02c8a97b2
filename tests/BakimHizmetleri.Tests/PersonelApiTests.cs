using System.Net;
using System.Net.Http.Json;
using BakimHizmetleri.Models.DTOS.PersonelDto;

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

        public static PersonelCreateDto YeniPersonel(string unvan = "Doktor", string tc = null) => new PersonelCreateDto
        {
            TCKimlikNo = tc ?? AppFixture.YeniTc(),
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
            CalismaBolgesi = "Kadıköy",
            Vardiya = "Gündüz",
            GeciciSifre = "Gecici123"
        };

        [Fact]
        public async Task Create_ThenList_ShowsStaffWithGeneratedSicilNo()
        {
            var dto = YeniPersonel();
            var response = await _client.PostAsJsonAsync("api/personel", dto);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);

            var liste = await _client.GetFromJsonAsync<List<PersonelListDto>>("api/personel");
            var kayit = Assert.Single(liste, p => p.Email == dto.Email);
            Assert.Matches(@"^D\d{2}\d{3}$", kayit.SicilNo);
        }
    }
}
