/*
 * Serves the resident records over HTTP under api/yasli: list, one by id, create, update, delete,
 * text search and three statistics reads, each passed straight to IYasliService with the result
 * sent back through Ok. Two actions take another service from the request's container through
 * [FromServices] instead of the constructor: GetRandevular reads IRandevuService filtered by
 * resident id, and otomatik-atama runs PersonelAtamaService. The MVC front end reaches these
 * routes through HttpClient, and its detail page posts to otomatik-atama right after a detail is
 * saved. No action here catches a service exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BakimHizmetleri.Models.DTOS.YasliDto;
using BakimHizmetleri.Models.DTOS.YasliDetayDto;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BakimHizmetleri.Models;
using BakimHizmetleri.Services.Interfaces;

namespace BakimHizmetleri.Web.Controllers
{
    /// <summary>
    /// [ApiController] makes a body that fails validation, or a route value that cannot bind (such
    /// as api/yasli/abc for an int id), answer 400 before the action runs.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    public class YasliController : ControllerBase
    {
        private readonly IYasliService _yasliService;

        public YasliController(IYasliService yasliService)
        {
            _yasliService = yasliService;
        }

        [HttpGet]
        public async Task<IActionResult> GetAll()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await _yasliService.GetAllWithKategoriAsync());
        }

        /// <summary>
        /// Ok wraps whatever the service returns. With the default output formatters a null result
        /// goes out as 204 No Content, which the MVC client's GetFromJsonOrNullAsync reads as a
        /// missing record.
        /// </summary>
        [HttpGet("{id}")]
        public async Task<IActionResult> GetById(int id)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await _yasliService.GetByIdWithDetailsAsync(id));
        }

        /// <summary>
        /// The fixed text is sent only after CreateAsync has finished, so a 200 means the service
        /// returned without throwing.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Add([FromBody] YasliCreateDto dto)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";


            await _yasliService.CreateAsync(dto);
            return Ok("Kayıt tamamlandı!!");
        }

        /// <summary>
        /// The route id chooses the record to change, and the body supplies the new values, with
        /// the same members and rules as the create body.
        /// </summary>
        [HttpPut("{id}")]
        public async Task<IActionResult> Update(int id, [FromBody] YasliUpdateDto dto)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            await _yasliService.UpdateAsync(id, dto);
            return Ok("Kayıt güncellendi.");
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            await _yasliService.DeleteAsync(id);
            return Ok("Kayıt silindi.");
        }

        /// <summary>
        /// The literal "randevular" segment after {id} keeps this route apart from GetById.
        /// IRandevuService is resolved for each call, and the named argument selects the filter, so
        /// GET api/yasli/5/randevular asks for the records of resident 5.
        /// </summary>
        [HttpGet("{id}/randevular")]
        public async Task<IActionResult> GetRandevular(int id, [FromServices] BakimHizmetleri.Services.IRandevuService randevuService)
        {
            return Ok(await randevuService.GetAllAsync(yasliId: id));
        }

        /// <summary>
        /// Both "search" and "{id}" match GET api/yasli/search, and routing prefers the literal
        /// segment, so this action wins. q is read from the query string, as in search?q=ali, and
        /// handed to the service as received.
        /// </summary>
        [HttpGet("search")]
        public async Task<IActionResult> Search([FromQuery] string q)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await _yasliService.SearchAsync(q));
        }

        /// <summary>
        /// The istatistik routes have two segments after api/yasli, so they never collide with the
        /// one-segment {id} route.
        /// </summary>
        [HttpGet("istatistik/yasam")]
        public async Task<IActionResult> YasamDurumuIstatistik()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await _yasliService.GetYasamDurumuIstatistikleriAsync());
        }

        [HttpGet("istatistik/hareket")]
        public async Task<IActionResult> HareketDurumuIstatistik()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await _yasliService.GetHareketDurumuIstatistikleriAsync());
        }

        [HttpGet("istatistik/genel")]
        public async Task<IActionResult> GenelIstatistikler()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            var istatistikler = await _yasliService.GetGenelIstatistiklerAsync();

            return Ok(istatistikler);
        }

        /// <summary>
        /// PersonelAtamaService is taken as a concrete class and must be registered under that type
        /// for this action to bind. The action reads no body and passes no arguments, which matches
        /// the MVC detail page posting here with null content.
        /// </summary>
        [HttpPost("otomatik-atama")]
        public async Task<IActionResult> HaftalikOtomatikAtama([FromServices] BakimHizmetleri.Services.PersonelAtamaService atamaService)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            await atamaService.GelecekHaftayaGrupAtamaYapAsync();

            return Ok("Haftalık otomatik atama başarıyla tamamlandı.");
        }

    }
}
