using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BakimHizmetleri.Data.Context;
using BakimHizmetleri.Models.DTOS.YasliDto;
using BakimHizmetleri.Models.DTOS.YasliDetayDto;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BakimHizmetleri.Models;

namespace BakimHizmetleri.Web.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class YasliController : ControllerBase
    {
        [HttpGet]
        public async Task<IActionResult> GetAll()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.GetAll<Yasli>(yas => yas.YasliId, new { browserheader, userheader, apiheader }));
        }

        [HttpGet("{id}")]
        public async Task<IActionResult> GetById(int id)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.GetByIdInclude<Yasli>(yas => yas.YasliId == id, y => y.YakinTelefonlar, new { browserheader, userheader, apiheader }));
        }

        [HttpPost]
        public async Task<IActionResult> Add([FromBody] YasliCreateDto dto)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";


            var yasli = new Yasli
            {
                YasliAdi = dto.YasliAdi,
                YasliSoyadi = dto.YasliSoyadi,
                TcKimlikNum = dto.TcKimlikNum,
                Cinsiyet = dto.Cinsiyet,
                DogumTarihi = dto.DogumTarihi,
                KangrupId = dto.KangrupId,
                Adres = dto.Adres,
                YasliYas = dto.YasliYas,
                YasamDurumu = dto.YasamDurumu,
                HareketlilikDurumu = dto.HareketlilikDurumu,
                YakinTelefonlar = dto.YakinTelefonlar?.Select(y => new YakinTelefon
                {
                    YakinlikDerecesi = y.YakinlikDerecesi,
                    TelefonNumarasi = y.TelefonNumarasi
                }).ToList() ?? new List<YakinTelefon>()
            };
            
            await BakimDbContext.InsertAsync("Yasli", yasli, new
            {
                browserheader,
                userheader,
                apiheader
            });
            return Ok("Kayıt tamamlandı!!");
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> Update(int id, [FromBody] YasliUpdateDto dto)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            var yasli = new Yasli
            {
                YasliAdi = dto.YasliAdi,
                YasliSoyadi = dto.YasliSoyadi,
                TcKimlikNum = dto.TcKimlikNum,
                Cinsiyet = dto.Cinsiyet,
                DogumTarihi = dto.DogumTarihi,
                KangrupId = dto.KangrupId,
                Adres = dto.Adres,
                YasliYas = dto.YasliYas,
                YasamDurumu = dto.YasamDurumu,
                HareketlilikDurumu = dto.HareketlilikDurumu,
                YakinTelefonlar = dto.YakinTelefonlar?.Select(y => new YakinTelefon
                {
                    YakinlikDerecesi = y.YakinlikDerecesi,
                    TelefonNumarasi = y.TelefonNumarasi
                }).ToList() ?? new List<YakinTelefon>()
            };

            await BakimDbContext.UpdateAsync("Yasli", id, yasli, new
            {
                browserheader,
                userheader,
                apiheader
            });
            return Ok("Kayıt güncellendi.");
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            await BakimDbContext.DeleteAsync("Yasli", id, new
            {
                browserheader,
                userheader,
                apiheader
            });
            return Ok("Kayıt silindi.");
        }

        [HttpGet("search")]
        public async Task<IActionResult> Search([FromQuery] string q)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.SearchYasliAsync(q, new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }

        [HttpGet("istatistik/yasam")]
        public async Task<IActionResult> YasamDurumuIstatistik()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.GetYasamDurumuIstatistikAsync(new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }

        [HttpGet("istatistik/hareket")]
        public async Task<IActionResult> HareketDurumuIstatistik()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.GetHareketDurumuIstatistikAsync(new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }

        [HttpGet("istatistik/genel")]
        public async Task<IActionResult> GenelIstatistikler()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            var istatistikler = await BakimDbContext.GetGenelIstatistiklerAsync(new
            {
                browserheader,
                userheader,
                apiheader
            });

            return Ok(istatistikler);
        }

        [HttpPost("otomatik-atama")]
        public async Task<IActionResult> HaftalikOtomatikAtama([FromServices] BakimHizmetleri.Services.PersonelAtamaService atamaService)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            await atamaService.GelecekHaftayaGrupAtamaYapAsync(new
            {
                browserheader,
                userheader,
                apiheader
            });

            return Ok("Haftalık otomatik atama başarıyla tamamlandı.");
        }

    }
}
