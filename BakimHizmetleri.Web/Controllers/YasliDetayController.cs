/*
 * Serves residents' detail records over HTTP under api/yaslidetay: reading by resident or by id,
 * create, update, delete, three statistics reads and five searches, each passed to
 * IYasliDetayService. Only GetById turns a missing record into 404, and the by-resident read turns
 * one into an empty list. Create and Delete answer with fixed text once the service returns, and
 * the rest send the service's result through Ok. The MVC YasliDetayController is the client: it
 * reads the list, posts new details and then triggers assignment on the resident controller, and
 * after an update it reads the returned record to find the resident to go back to.
 */
using System.Linq;
using System.Threading.Tasks;
using BakimHizmetleri.Models;
using BakimHizmetleri.Models.DTOS.YasliDetayDto;
using BakimHizmetleri.Services.IServices;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace BakimHizmetleri.Web.Controllers
{
    /// <summary>
    /// [ApiController] rejects an unbindable route or query value with 400 before the action runs,
    /// for example api/yaslidetay/arama/engelli/yes, since "yes" is not a bool.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    public class YasliDetayController : ControllerBase
    {
        private readonly IYasliDetayService _yasliDetayService;

        public YasliDetayController(IYasliDetayService yasliDetayService)
        {
            _yasliDetayService = yasliDetayService;
        }

        /// <summary>
        /// The service yields at most one detail per resident, and it is wrapped in a list so
        /// callers always get a JSON array: resident 7 with a detail gives [ {…} ], and without one
        /// gives []. The list's element type is YasliDetayUpdateDto, so the service's result must
        /// be assignable to it. The MVC Index page reads this array into a list.
        /// </summary>
        [HttpGet("yasli/{yasliId}")]
        public async Task<IActionResult> GetByYasliId(int yasliId)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            var detay = await _yasliDetayService.GetByYasliIdAsync(yasliId);
            return Ok(detay == null ? new List<YasliDetayUpdateDto>() : new List<YasliDetayUpdateDto> { detay });
        }

        /// <summary>
        /// Unlike the other reads, a missing record answers 404 here, which the MVC side's
        /// GetFromJsonOrNullAsync maps to null and then to a NotFound page for Details, Edit and
        /// Delete.
        /// </summary>
        [HttpGet("{id}")]
        public async Task<IActionResult> GetById(int id)
        {
            var detay = await _yasliDetayService.GetByIdAsync(id);
            return detay == null ? NotFound() : Ok(detay);
        }

        // 🔹 DTO ile Create
        [HttpPost]
        public async Task<IActionResult> Create([FromBody] YasliDetayCreateDto dto)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            // The success text is written only after CreateAsync returns. The MVC Create action
            // posts to yasli/otomatik-atama only on that success status.
            await _yasliDetayService.CreateAsync(dto);
            return Ok("Yaşlı detayı başarıyla eklendi.");
        }

        // 🔹 DTO ile Update
        [HttpPut("{id}")]
        public async Task<IActionResult> Update(int id, [FromBody] YasliDetayUpdateDto dto)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            // The service's return value becomes the response body. The MVC Edit action reads it
            // as a YasliDetayDto and redirects by its YasliId, so the returned object must carry
            // the resident id.
            return Ok(await _yasliDetayService.UpdateAsync(id, dto));
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            // The MVC delete flow reads the record through GetById before calling this, so it
            // still has the resident id to redirect to once the record is gone.
            await _yasliDetayService.DeleteAsync(id);
            return Ok("Yaşlı detayı başarıyla silindi.");
        }

        /// <summary>
        /// As on the resident controller, the two-segment istatistik routes cannot be taken for the
        /// one-segment {id} route.
        /// </summary>
        [HttpGet("istatistik/beyin")]
        public async Task<IActionResult> BeyinFonksiyonIstatistik()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await _yasliDetayService.GetBeyinFonksiyonIstatistikleriAsync());
        }

        [HttpGet("istatistik/beslenme")]
        public async Task<IActionResult> BeslenmeDurumuIstatistik()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await _yasliDetayService.GetBeslenmeDurumuIstatistikleriAsync());
        }

        [HttpGet("istatistik/hastalik")]
        public async Task<IActionResult> HastalikIstatistik()
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await _yasliDetayService.GetHastalikIstatistikleriAsync());
        }

        // Arama işlevleri
        [HttpGet("arama/hastalik/{hastalik}")]
        public async Task<IActionResult> GetByHastalik(string hastalik)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            // The search term is a single path segment that routing URL-decodes before binding, so
            // arama/hastalik/a%20b passes "a b" to the service.
            return Ok(await _yasliDetayService.GetByHastalikAsync(hastalik));
        }

        [HttpGet("arama/beslenme/{durum}")]
        public async Task<IActionResult> GetByBeslenmeDurumu(string durum)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await _yasliDetayService.GetByBeslenmeDurumuAsync(durum));
        }

        [HttpGet("arama/beyin/{durum}")]
        public async Task<IActionResult> GetByBeyinFonksiyonDurumu(string durum)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            return Ok(await _yasliDetayService.GetByBeyinFonksiyonDurumuAsync(durum));
        }

        [HttpGet("arama/engelli/{raporVarMi}")]
        public async Task<IActionResult> GetByEngellilikDurumu(bool raporVarMi)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            // raporVarMi binds from "true" or "false" in any letter case, so arama/engelli/True
            // works and any other text gives 400.
            return Ok(await _yasliDetayService.GetByEngellilikDurumuAsync(raporVarMi));
        }

        [HttpGet("arama/engellilikorani")]
        public async Task<IActionResult> GetByEngellilikOrani([FromQuery] int min, [FromQuery] int max)
        {
            var browserheader = HttpContext.Request.Headers["Browser-Session-Id"].FirstOrDefault() ?? "";
            var userheader = HttpContext.Request.Headers["User-Session-Id"].FirstOrDefault() ?? "";
            var apiheader = HttpContext.Request.Headers["Controller-Debug-Session-Id"].FirstOrDefault() ?? "";

            // min and max come from the query and are passed unchanged. A missing one binds as 0,
            // so ?max=70 alone asks for the range 0 to 70.
            return Ok(await _yasliDetayService.GetByEngellilikOraniAsync(min, max));
        }
    }
}
