/*
 * Manages the detail records attached to one elder through the web API, keyed by the elder's id
 * for listing and by the detail's own id for single-record actions. Creating a detail triggers a
 * second API call that runs automatic assignment, and its outcome only changes the flash message.
 * Creates, edits and deletes redirect back to the owning elder's list, so each path first recovers
 * that elder id: from the form, the PUT response or a lookup made before deleting.
 */
using System.Net.Http.Json;
using BakimHizmetleri.Models.DTOS.YasliDetayDto;
using Microsoft.AspNetCore.Mvc;

namespace BakimHizmetleri.WebMVC.Controllers
{
    public class YasliDetayController : Controller
    {
        private readonly HttpClient _httpClient;
        private const string ApiBaseUrl = "https://localhost:7204/api/";

        public YasliDetayController(IHttpClientFactory httpClientFactory)
        {
            _httpClient = httpClientFactory.CreateClient("Default");
            _httpClient.BaseAddress = new Uri(ApiBaseUrl);
        }

        public async Task<IActionResult> Index(int yasliId)
        {
            try
            {
                var detaylar = await _httpClient.GetFromJsonAsync<List<YasliDetayDto>>($"yaslidetay/yasli/{yasliId}");
                // ViewBag.YasliId is set only when the fetch succeeds; the catch path leaves it
                // unset.
                ViewBag.YasliId = yasliId;
                return View(detaylar);
            }
            catch (Exception ex)
            {
                TempData["Error"] = $"Yaşlı detayları alınırken bir hata oluştu: {ex.Message}";
                return View(new List<YasliDetayDto>());
            }
        }

        public async Task<IActionResult> Details(int id)
        {
            var detay = await _httpClient.GetFromJsonOrNullAsync<YasliDetayDto>($"yaslidetay/{id}");
            if (detay == null)
                return NotFound();
            return View(detay);
        }

        public IActionResult Create(int yasliId)
        {
            // Passes the owning elder id to the form; the POST later reads it from detay.YasliId
            // for its redirect.
            ViewBag.YasliId = yasliId;
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(YasliDetayCreateDto detay)
        {
            if (ModelState.IsValid)
            {
                var response = await _httpClient.PostAsJsonAsync("yaslidetay", detay);
                if (response.IsSuccessStatusCode)
                {
                    try
                    {
                        // Runs only after the detail is saved, with no request body; a failed or
                        // throwing assignment does not undo the saved detail and still redirects,
                        // only with a warning instead of success.
                        var atamaResponse = await _httpClient.PostAsync("yasli/otomatik-atama", null);
                        if (atamaResponse.IsSuccessStatusCode)
                        {
                            TempData["Success"] = "Detay kaydı ve otomatik atama işlemi başarılı!";
                        }
                        else
                        {
                            TempData["Warning"] = "Detay kaydı başarılı, ancak otomatik atama işlemi başarısız oldu.";
                        }
                    }
                    catch (Exception ex)
                    {
                        TempData["Warning"] = $"Detay kaydı başarılı, ancak otomatik atama sırasında hata oluştu: {ex.Message}";
                    }
                    return RedirectToAction(nameof(Index), new { yasliId = detay.YasliId });
                }
                ModelState.AddModelError("", "Yaşlı detay kaydı oluşturulurken bir hata oluştu.");
            }
            // Restored so the re-rendered form still knows which elder it belongs to after a
            // validation or API failure.
            ViewBag.YasliId = detay.YasliId;
            return View(detay);
        }


        public async Task<IActionResult> Edit(int id)
        {
            var detay = await _httpClient.GetFromJsonOrNullAsync<YasliDetayDto>($"yaslidetay/{id}");
            if (detay == null)
                return NotFound();
            return View(detay);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, YasliDetayUpdateDto detay)
        {
            if (ModelState.IsValid)
            {
                var response = await _httpClient.PutAsJsonAsync($"yaslidetay/{id}", detay);
                if (response.IsSuccessStatusCode)
                {
                    // The redirect target comes from the PUT response body, so this relies on the
                    // API returning the updated record with its YasliId.
                    var updatedDetay = await response.Content.ReadFromJsonAsync<YasliDetayDto>();
                    return RedirectToAction(nameof(Index), new { yasliId = updatedDetay.YasliId });
                }
                ModelState.AddModelError("", "Yaşlı detay bilgileri güncellenirken bir hata oluştu.");
            }
            return View(detay);
        }


        public async Task<IActionResult> Delete(int id)
        {
            var detay = await _httpClient.GetFromJsonOrNullAsync<YasliDetayDto>($"yaslidetay/{id}");
            if (detay == null)
                return NotFound();
            return View(detay);
        }

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // The record is read before deleting because its YasliId cannot be looked up once it
            // is gone.
            var detay = await _httpClient.GetFromJsonOrNullAsync<YasliDetayDto>($"yaslidetay/{id}");
            int? yasliId = detay?.YasliId;
            var response = await _httpClient.DeleteAsync($"yaslidetay/{id}");
            // Both conditions are needed: if the lookup returned null, even a successful delete
            // takes the error redirect, and Index then binds yasliId as 0.
            if (response.IsSuccessStatusCode && yasliId.HasValue)
                return RedirectToAction(nameof(Index), new { yasliId = yasliId });
            return RedirectToAction(nameof(Index), new { error = "Silme işlemi başarısız oldu." });
        }
    }
}
