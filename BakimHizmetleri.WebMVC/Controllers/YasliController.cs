/*
 * Serves the elder-record pages by forwarding each action to the web API and rendering the reply.
 * Reads turn JSON into list or detail DTOs. Writes post, put or delete and, on success, redirect
 * to Index; otherwise they re-render the form with a model error. Delete as a GET only shows a
 * confirmation page, and the POST under the same action name removes the record.
 */
namespace BakimHizmetleri.WebMVC.Controllers
{
    using System.Net.Http.Json;
    using BakimHizmetleri.Models.DTOS.YasliDto;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Http;
    public class YasliController : Controller
    {
        private readonly HttpClient _httpClient;
        private const string ApiBaseUrl = "https://localhost:7204/api/"; // API'nin çalıştığı adres
        public YasliController(IHttpClientFactory httpClientFactory)
        {
            _httpClient = httpClientFactory.CreateClient("Default");
            // The base ends with a slash, so a relative path such as "yasli/5" is resolved under
            // "/api/".
            _httpClient.BaseAddress = new Uri(ApiBaseUrl);
        }
        public async Task<IActionResult> Index()
        {
            // A failed request or bad JSON lands in the catch, which shows the exception message
            // and an empty list instead of an error page.
            try
            {
                var yaslilar = await _httpClient.GetFromJsonAsync<List<YasliListDto>>("yasli");
                return View(yaslilar);
            }
            catch (Exception ex)
            {
                TempData["Error"] = $"Yaşlı listesi alınırken bir hata oluştu: {ex.Message}";
                return View(new List<YasliListDto>());
            }
        }
        public async Task<IActionResult> Details(int id)
        {
            var yasli = await _httpClient.GetFromJsonOrNullAsync<YasliDto>($"yasli/{id}");
            if (yasli == null)
                return NotFound();
            return View(yasli);
        }
        public IActionResult Create()
        {
            return View();
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(YasliCreateDto yasli)
        {
            // When validation fails nothing is sent, and the same DTO is re-rendered so the user
            // keeps their input.
            if (ModelState.IsValid)
            {
                var response = await _httpClient.PostAsJsonAsync("yasli", yasli);
                if (response.IsSuccessStatusCode)
                    return RedirectToAction(nameof(Index));
                // An empty key attaches the message to the model as a whole, so it shows in a
                // validation summary rather than beside a field.
                ModelState.AddModelError("", "Yaşlı kaydı oluşturulurken bir hata oluştu.");
            }
            return View(yasli);
        }
        public async Task<IActionResult> Edit(int id)
        {
            var yasli = await _httpClient.GetFromJsonOrNullAsync<YasliDto>($"yasli/{id}");
            if (yasli == null)
                return NotFound();
            return View(yasli);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, YasliUpdateDto yasli)
        {
            if (ModelState.IsValid)
            {
                var response = await _httpClient.PutAsJsonAsync($"yasli/{id}", yasli);
                if (response.IsSuccessStatusCode)
                    return RedirectToAction(nameof(Index));
                ModelState.AddModelError("", "Yaşlı bilgileri güncellenirken bir hata oluştu.");
            }
            return View(yasli);
        }
        public async Task<IActionResult> Delete(int id)
        {
            var yasli = await _httpClient.GetFromJsonOrNullAsync<YasliDto>($"yasli/{id}");
            if (yasli == null)
                return NotFound();
            return View(yasli);
        }
        /// <summary>
        /// ActionName makes this the POST target for Delete, since a second Delete(int) would clash
        /// with the GET overload's signature.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            var response = await _httpClient.DeleteAsync($"yasli/{id}");
            if (response.IsSuccessStatusCode)
                return RedirectToAction(nameof(Index));
            // The message travels as an error route value, which ends up in the query string of
            // the Index URL.
            return RedirectToAction(nameof(Index), new { error = "Silme işlemi başarısız oldu." });
        }
        public async Task<IActionResult> Search(string q)
        {
            if (string.IsNullOrWhiteSpace(q))
                return RedirectToAction(nameof(Index));
            // The term is percent-encoded so characters such as & or spaces stay inside q: "a&b"
            // is sent as q=a%26b.
            var yaslilar = await _httpClient.GetFromJsonAsync<List<YasliListDto>>($"yasli/search?q={Uri.EscapeDataString(q)}");
            return View("Index", yaslilar);
        }
        public async Task<IActionResult> Istatistikler()
        {
            // Deserializing into object yields JsonElement values with System.Text.Json; the three
            // calls run one after another and none is wrapped in a try.
            var yasam = await _httpClient.GetFromJsonAsync<object>("yasli/istatistik/yasam");
            var hareket = await _httpClient.GetFromJsonAsync<object>("yasli/istatistik/hareket");
            var genel = await _httpClient.GetFromJsonAsync<object>("yasli/istatistik/genel");
            ViewBag.YasamIstatistikleri = yasam;
            ViewBag.HareketIstatistikleri = hareket;
            ViewBag.GenelIstatistikler = genel;
            return View();
        }
    }
}
