/*
 * Exposes elderly-priority data over HTTP by handing every request to the injected priority
 * service, which holds all the logic and state. A GET returns every record. A POST for one id
 * first asks the service for a computed score, category and explanation, then passes those results
 * back to it to create a new evaluation.
 */
using System.Linq;
using System.Threading.Tasks;
using BakimHizmetleri.Models;
using BakimHizmetleri.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace BakimHizmetleri.Web.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class YasliOncelikController : ControllerBase
    {
        /// <summary>
        /// Set once through constructor injection; the controller keeps no other state between
        /// requests.
        /// </summary>
        private readonly IYasliOncelikService _yasliOncelikService;

        public YasliOncelikController(IYasliOncelikService yasliOncelikService)
        {
            _yasliOncelikService = yasliOncelikService;
        }

        // GET: api/YasliOncelik
        [HttpGet]
        public async Task<IActionResult> GetAll()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";
            return Ok(await _yasliOncelikService.GetAllAsync());
        }


        [HttpPost("hesapla-ve-kaydet/{yasliId}")]
        public async Task<IActionResult> HesaplaVeKaydet(int yasliId)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            // The calculation must finish before saving, because its score, category and
            // explanation are the exact values passed to the new evaluation.
            var hesaplama = await _yasliOncelikService.YasliOncelikHesaplama(yasliId);
            return Ok(await _yasliOncelikService.YeniDegerlendirmeOlusturAsync(
                yasliId, hesaplama.HesaplananPuan, hesaplama.YeniKategori, hesaplama.Aciklama));
        }
    }
}
