/*
 * Serves Randevu records over HTTP at api/Randevu. A GET request asks the injected IRandevuService
 * for every RandevuDto and returns that list in a 200 OK response.
 */
using BakimHizmetleri.Models.DTOS.RandevuDto;
using BakimHizmetleri.Services;
using Microsoft.AspNetCore.Mvc;

namespace BakimHizmetleri.Web.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public partial class RandevuController : ControllerBase
    {
        private readonly IRandevuService _randevuService;

        public RandevuController(IRandevuService randevuService)
        {
            // The service is supplied through the constructor, and the controller keeps no other
            // state.
            _randevuService = randevuService;
        }

        // Tüm randevuları getir
        [HttpGet]
        public async Task<ActionResult<List<RandevuDto>>> GetAll()
        {
            var randevular = await _randevuService.GetAllAsync();
            return Ok(randevular);
        }

    }
}
