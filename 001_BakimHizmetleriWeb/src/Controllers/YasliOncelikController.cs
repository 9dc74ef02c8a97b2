using System.Linq;
using System.Threading.Tasks;
using BakimHizmetleri.Data;
using BakimHizmetleri.Data.Context;
using BakimHizmetleri.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace BakimHizmetleri.Web.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class YasliOncelikController : ControllerBase
    {
        // GET: api/YasliOncelik
        [HttpGet]
        public async Task<IActionResult> GetAll()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";
            return Ok(await BakimDbContext.GetAll<YasliOncelik>(y => y.YasliId, new { browserheader, userheader, apiheader }));
        }


        [HttpPost("hesapla-ve-kaydet/{yasliId}")]
        public async Task<IActionResult> HesaplaVeKaydet(int yasliId)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await BakimDbContext.HesaplaVeKaydetOncelikAsync(yasliId, new
            {
                browserheader,
                userheader,
                apiheader
            }));
        }
    }
}
