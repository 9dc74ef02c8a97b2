using System.Linq;
using System.Threading.Tasks;
using BakimHizmetleri.Data.Context;
using BakimHizmetleri.Models;
using BakimHizmetleri.Models.DTOS.YasliDetayDto;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace BakimHizmetleri.Web.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class YasliDetayController : ControllerBase
    {
        [HttpGet("yasli/{yasliId}")]
        public async Task<IActionResult> GetByYasliId(int yasliId)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.GetYasliDetayByYasliIdAsync(yasliId, new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }

        // 🔹 DTO ile Create
        [HttpPost]
        public async Task<IActionResult> Create([FromBody] YasliDetayCreateDto dto)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            var yasliDetay = new YasliDetay
            {
                YasliId = dto.YasliId,
                BeyinFonksiyon = dto.BeyinFonksiyon,
                Hastaliklar = dto.Hastaliklar,
                YemekDurumu = dto.YemekDurumu,
                IcmeDurumu = dto.IcmeDurumu,
                EngellilikRapor = dto.EngellilikRapor,
                EngellilikOran = dto.EngellilikOran
            };

            await BakimDbContext.InsertAsync("YasliDetay", yasliDetay, new
            {
                browserheader,
                userheader,
                apiheader
            });
            return Ok("Yaşlı detayı başarıyla eklendi.");
        }

        // 🔹 DTO ile Update
        [HttpPut("{id}")]
        public async Task<IActionResult> Update(int id, [FromBody] YasliDetayUpdateDto dto)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            var yasliDetay = new YasliDetay
            {
                YasliDetayId = dto.YasliDetayId,
                YasliId = dto.YasliId,
                BeyinFonksiyon = dto.BeyinFonksiyon,
                Hastaliklar = dto.Hastaliklar,
                YemekDurumu = dto.YemekDurumu,
                IcmeDurumu = dto.IcmeDurumu,
                EngellilikRapor = dto.EngellilikRapor,
                EngellilikOran = dto.EngellilikOran
            };

            await BakimDbContext.UpdateAsync("YasliDetay", id, yasliDetay, new
            {
                browserheader,
                userheader,
                apiheader
            });
            return Ok("Yaşlı detayı başarıyla güncellendi.");
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            await BakimDbContext.DeleteAsync("YasliDetay", id, new
            {
                browserheader,
                userheader,
                apiheader
            });
            return Ok("Yaşlı detayı başarıyla silindi.");
        }

        [HttpGet("istatistik/beyin")]
        public async Task<IActionResult> BeyinFonksiyonIstatistik()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.GetYasliDetayBeyinFonksiyonIstatistikAsync(new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }

        [HttpGet("istatistik/beslenme")]
        public async Task<IActionResult> BeslenmeDurumuIstatistik()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.GetYasliDetayBeslenmeIstatistikAsync(new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }

        [HttpGet("istatistik/hastalik")]
        public async Task<IActionResult> HastalikIstatistik()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.GetYasliDetayHastalikIstatistikAsync(new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }

        // Arama işlevleri
        [HttpGet("arama/hastalik/{hastalik}")]
        public async Task<IActionResult> GetByHastalik(string hastalik)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.SearchYasliDetayByHastalikAsync(hastalik, new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }

        [HttpGet("arama/beslenme/{durum}")]
        public async Task<IActionResult> GetByBeslenmeDurumu(string durum)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.SearchYasliDetayByYemekDurumuAsync(durum, new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }

        [HttpGet("arama/beyin/{durum}")]
        public async Task<IActionResult> GetByBeyinFonksiyonDurumu(string durum)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.SearchYasliDetayByBeyinFonksiyonAsync(durum, new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }

        [HttpGet("arama/engelli/{raporVarMi}")]
        public async Task<IActionResult> GetByEngellilikDurumu(bool raporVarMi)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.SearchYasliDetayByEngellilikRaporuAsync(raporVarMi, new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }

        [HttpGet("arama/engellilikorani")]
        public async Task<IActionResult> GetByEngellilikOrani([FromQuery] int min, [FromQuery] int max)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.SearchYasliDetayByEngellilikOranAsync(min, max, new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }
    }
}
