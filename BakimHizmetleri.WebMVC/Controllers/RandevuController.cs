/*
 * Lists appointments from the web API, picking the endpoint from optional query parameters and
 * showing an empty list plus a TempData warning when the call fails.
 */
namespace BakimHizmetleri.WebMVC.Controllers
{
    using Microsoft.AspNetCore.Mvc;
    using BakimHizmetleri.Models.DTOS.RandevuDto;
    using System.Net.Http.Json;
    public class RandevuController : Controller
    {
        private readonly HttpClient _httpClient;
        private const string ApiBaseUrl = "https://localhost:7204/api"; // API'nin çalıştığı adresi ayarlayın
        public RandevuController(IHttpClientFactory httpClientFactory)
        {
            _httpClient = httpClientFactory.CreateClient("Default");
            // The base has no trailing slash, so its last segment is replaced: "api/randevu"
            // resolves to /api/randevu, not /api/api/randevu.
            _httpClient.BaseAddress = new Uri(ApiBaseUrl);
        }
        public async Task<IActionResult> Index(int? yasliId = null, int? personelId = null)
        {
            string url = "api/randevu";
            // yasliId wins over personelId: yasliId=3 with personelId=7 gives
            // api/yasli/3/randevular.
            if (yasliId.HasValue)
                url = $"api/yasli/{yasliId}/randevular";
            else if (personelId.HasValue)
                url = $"api/personel/{personelId}/randevular";
            List<RandevuDto> randevular = new List<RandevuDto>();
            try
            {
                randevular = await _httpClient.GetFromJsonAsync<List<RandevuDto>>(url);
            }
            catch
            {
                TempData["Warning"] = "Randevu listesi alınırken hata oluştu.";
            }
            return View(randevular);
        }
    }
}
