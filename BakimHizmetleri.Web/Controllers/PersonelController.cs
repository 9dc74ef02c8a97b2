/*
 * HTTP API for staff under api/Personel, a thin layer that binds input, calls IPersonelService and
 * wraps the result in 200 OK. [ApiController] answers 400 before an action runs when a body fails
 * the DTO annotations, and it binds complex parameters from the body by default, which is why the
 * filter needs an explicit FromQuery. Only Login turns a service outcome into another status; the
 * other actions send their success message whatever the service returns, and exceptions escape to
 * the pipeline. Two actions take their services per call through FromServices.
 */
using BakimHizmetleri.Models.DTOS.PersonelDto;
using BakimHizmetleri.Models.DTOS.RandevuDto;
using BakimHizmetleri.Models.DTOS.YasliDto;
using BakimHizmetleri.Services;
using BakimHizmetleri.Services.IServices;
using Microsoft.AspNetCore.Mvc;

namespace BakimHizmetleri.Web.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public partial class PersonelController : ControllerBase
    {
        private readonly IPersonelService _personelService;

        public PersonelController(IPersonelService personelService)
        {
            _personelService = personelService;
        }

        // Tüm personelleri getir
        [HttpGet]
        public async Task<ActionResult<List<PersonelListDto>>> GetAll()
        {
            var personeller = await _personelService.GetAllAsync();
            return Ok(personeller);
        }

        // Filtreli personel arama
        [HttpGet("filter")]
        public async Task<ActionResult<List<PersonelListDto>>> GetAllWithFilter([FromQuery] PersonelFilterDto filter)
        {
            // Each filter member binds from the query key of the same name, e.g.
            // ?Unvan=X&MinYas=30.
            var personeller = await _personelService.GetAllWithFilterAsync(filter);
            return Ok(personeller);
        }

        // ID ile personel getir
        [HttpGet("{id}")]
        public async Task<ActionResult<PersonelDto>> GetById(int id)
        {
            // An unknown id still goes through Ok, and with ASP.NET Core's default formatters a
            // null value is sent as 204 No Content. Literal routes such as filter or istatistikler
            // outrank this {id} template, and a non-numeric id fails binding and gets 400.
            var personel = await _personelService.GetByIdAsync(id);
            return Ok(personel);
        }

        // Email ile personel getir
        [HttpGet("email/{email}")]
        public async Task<ActionResult<PersonelDto>> GetByEmail(string email)
        {
            var personel = await _personelService.GetByEmailAsync(email);
            return Ok(personel);
        }

        // TC Kimlik ile personel getir
        [HttpGet("tc/{tcKimlik}")]
        public async Task<ActionResult<PersonelDto>> GetByTCKimlik(string tcKimlik)
        {
            var personel = await _personelService.GetByTCKimlikAsync(tcKimlik);
            return Ok(personel);
        }

        // Personel istatistikleri
        [HttpGet("istatistikler")]
        public async Task<ActionResult<PersonelIstatistikDto>> GetIstatistikler()
        {
            var istatistikler = await _personelService.GetIstatistiklerAsync();
            return Ok(istatistikler);
        }

        // Yeni personel ekle
        [HttpPost]
        public async Task<ActionResult> Create([FromBody] PersonelCreateDto createDto)
        {
            // The success message is sent whatever bool CreateAsync returns; only an exception
            // prevents it.
            await _personelService.CreateAsync(createDto);
            return Ok(new { message = "Personel başarıyla eklendi" });
        }

        // Personel güncelle
        [HttpPut("{id}")]
        public async Task<ActionResult> Update(int id, [FromBody] PersonelUpdateDto updateDto)
        {
            // Both the route id and the body's PersonelId reach the service; nothing here compares
            // them.
            await _personelService.UpdateAsync(id, updateDto);
            return Ok(new { message = "Personel başarıyla güncellendi" });
        }

        // Personel sil
        [HttpDelete("{id}")]
        public async Task<ActionResult> Delete(int id)
        {
            // Same pattern: the message is sent unless the call throws.
            await _personelService.DeleteAsync(id);
            return Ok(new { message = "Personel başarıyla silindi" });
        }

        // Personel giriş yap
        [HttpPost("login")]
        public async Task<ActionResult> Login([FromBody] PersonelLoginDto loginDto)
        {
            bool authResult;
            try
            {
                // RemoteIpAddress can be null, and then null is passed as the IP. Only
                // InvalidOperationException is caught, and its message is returned with 401; any
                // other exception propagates.
                authResult = await _personelService.LoginAsync(loginDto, HttpContext.Connection.RemoteIpAddress?.ToString());
            }
            catch (InvalidOperationException ex)
            {
                // İlk giriş yapılmamış
                return Unauthorized(new { message = ex.Message });
            }

            // A false result gets one generic 401 that does not say which check failed.
            if (!authResult)
                return Unauthorized(new { message = "E-posta veya şifre hatalı ya da hesap aktif değil." });

            // The body is just true.
            return Ok(authResult);
        }

        // Şifre güncelle
        [HttpPost("sifre-guncelle")]
        public async Task<ActionResult> SifreGuncelle([FromBody] PersonelSifreGuncelleDto sifreDto)
        {
            // As with Create, a false result still produces the success message.
            await _personelService.SifreGuncelleAsync(sifreDto);
            return Ok(new { message = "Şifre başarıyla güncellendi" });
        }

        // Şifre sıfırlama isteği
        [HttpPost("sifre-sifirla")]
        public async Task<ActionResult> SifreSifirla([FromBody] PersonelSifreSifirlaDto sifreDto)
        {
            // Only Email is taken from the body, and the reply says a code was sent whatever the
            // service returns.
            await _personelService.SifreSifirlaAsync(sifreDto.Email);
            return Ok(new { message = "Şifre sıfırlama kodu e-posta adresinize gönderildi" });
        }

        // Şifre sıfırlama onayı
        [HttpPost("sifre-sifirla-onay")]
        public async Task<ActionResult> SifreSifirlaOnay([FromBody] PersonelSifreSifirlaOnayDto onayDto)
        {
            await _personelService.SifreSifirlaOnayAsync(onayDto);
            return Ok(new { message = "Şifreniz başarıyla sıfırlandı" });
        }

        // Ünvanları getir
        [HttpGet("unvanlar")]
        public async Task<ActionResult<List<string>>> GetUnvanlar()
        {
            var unvanlar = await _personelService.GetUnvanlarAsync();
            return Ok(unvanlar);
        }

        // Çalışma bölgelerini getir
        [HttpGet("bolgeler")]
        public async Task<ActionResult<List<string>>> GetCalismaBolgeleri()
        {
            var bolgeler = await _personelService.GetCalismaBolgeleriAsync();
            return Ok(bolgeler);
        }

        // Vardiyaları getir
        [HttpGet("vardiyalar")]
        public async Task<ActionResult<List<string>>> GetVardiyalar()
        {
            var vardiyalar = await _personelService.GetVardiyalarAsync();
            return Ok(vardiyalar);
        }

        // Email kontrolü
        [HttpGet("email-exists/{email}")]
        public async Task<ActionResult<bool>> EmailExists(string email, [FromQuery] int? excludeId = null)
        {
            // excludeId comes from the query string, e.g. email-exists/{email}?excludeId=7;
            // leaving it out passes null.
            var exists = await _personelService.EmailExistsAsync(email, excludeId);
            return Ok(exists);
        }

        // TC Kimlik kontrolü
        [HttpGet("tc-exists/{tcKimlik}")]
        public async Task<ActionResult<bool>> TCKimlikExists(string tcKimlik, [FromQuery] int? excludeId = null)
        {
            var exists = await _personelService.TCKimlikExistsAsync(tcKimlik, excludeId);
            return Ok(exists);
        }

        // Sicil No kontrolü
        [HttpGet("sicil-exists/{sicilNo}")]
        public async Task<ActionResult<bool>> SicilNoExists(string sicilNo, [FromQuery] int? excludeId = null)
        {
            var exists = await _personelService.SicilNoExistsAsync(sicilNo, excludeId);
            return Ok(exists);
        }

        // Personel arama
        [HttpGet("search")]
        public async Task<ActionResult<List<PersonelListDto>>> Search([FromQuery] string q)
        {
            // Reuses the filter path with only SearchTerm set, so search?q=x behaves like the
            // filter endpoint with SearchTerm x alone.
            var personeller = await _personelService.GetAllWithFilterAsync(new PersonelFilterDto { SearchTerm = q });
            return Ok(personeller);
        }

        // Personele atanmış yaşlılar
        [HttpGet("{id}/yaslilar")]
        public async Task<ActionResult<List<YasliDto>>> GetYaslilar(int id, [FromServices] PersonelAtamaService atamaService)
        {
            // PersonelAtamaService is resolved per call as a concrete class, so it must be
            // registered under that type itself.
            var yaslilar = await atamaService.GetPersonelYaslilariAsync(id);
            return Ok(yaslilar);
        }

        // Personelin randevuları
        [HttpGet("{id}/randevular")]
        public async Task<ActionResult<List<RandevuDto>>> GetRandevular(int id, [FromServices] IRandevuService randevuService)
        {
            // The named argument leaves yasliId null, so every appointment of this staff member is
            // returned, earliest first.
            var randevular = await randevuService.GetAllAsync(personelId: id);
            return Ok(randevular);
        }

        // İlk giriş ayarları
        [HttpPost("first-login")]
        public async Task<ActionResult> FirstLogin([FromBody] PersonelFirstLoginDto firstLoginDto)
        {
            // As elsewhere, the message is sent whatever bool the call returns, unless it throws.
            await _personelService.FirstLoginAsync(firstLoginDto);
            return Ok(new { message = "İlk giriş ayarları başarıyla kaydedildi" });
        }
    }
}
