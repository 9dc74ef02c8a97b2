/*
 * Serves the staff management pages of the MVC site by calling the staff API over HTTP; no data is
 * held locally. Each action fetches or sends DTOs, and results and errors reach the views through
 * the model, ViewBag, TempData or ModelState. Index pulls the full list once and filters it in
 * memory. The create, edit and delete forms follow the usual GET-then-POST pair, where the POST
 * action redirects to Index on success. The Create POST catches transport errors, while Edit,
 * Delete, Search and the other readers let exceptions from the HTTP call propagate.
 */
using BakimHizmetleri.Models.DTOS.PersonelDto;
using BakimHizmetleri.Models.DTOS.YasliDto;
using Microsoft.AspNetCore.Mvc;
using System.Net.Http.Json;

namespace BakimHizmetleri.WebMVC.Controllers
{
    public class PersonelController : Controller
    {
        private readonly HttpClient _httpClient;
        private const string ApiBaseUrl = "https://localhost:7204/api";

        public PersonelController(IHttpClientFactory httpClientFactory)
        {
            _httpClient = httpClientFactory.CreateClient("Default");
            // The base URI has no trailing slash, so relative paths such as "api/personel" replace
            // its last segment. Requests therefore resolve to /api/personel rather than
            // /api/api/personel.
            _httpClient.BaseAddress = new Uri(ApiBaseUrl);

        }

        // Personel Yönetimi Ana Sayfası
        public async Task<IActionResult> Index(
            string? q,
            string? unvan,
            string? bolge,
            string? vardiya)
        {
            // Any failure in this block lands in the outer catch and renders an empty list with an
            // error message. That includes an unreachable API, a failed statistics call, or a null
            // list body once a filter is applied.
            try
            {
                // İstatistikleri API'den al
                var personeller = await _httpClient.GetFromJsonAsync<List<PersonelListDto>>("api/personel");
                var istatistikler = await _httpClient.GetFromJsonAsync<PersonelIstatistikDto>("api/personel/istatistikler");

                // Filtre dropdown'ları için verileri al (bu endpoint'ler API'de yoksa try-catch içinde hata verebilir, bu yüzden try-catch)
                try
                {
                    // Each dropdown source has its own try, so one failing lookup leaves only that
                    // dropdown empty instead of failing the whole page.
                    var unvanlar = await _httpClient.GetFromJsonAsync<List<string>>("api/personel/unvanlar");
                    ViewBag.Unvanlar = unvanlar ?? new List<string>();
                }
                catch
                {
                    ViewBag.Unvanlar = new List<string>();
                }

                try
                {
                    var bolgeler = await _httpClient.GetFromJsonAsync<List<string>>("api/personel/bolgeler");
                    ViewBag.Bolgeler = bolgeler ?? new List<string>();
                }
                catch
                {
                    ViewBag.Bolgeler = new List<string>();
                }

                try
                {
                    var vardiyalar = await _httpClient.GetFromJsonAsync<List<string>>("api/personel/vardiyalar");
                    ViewBag.Vardiyalar = vardiyalar ?? new List<string>();
                }
                catch
                {
                    ViewBag.Vardiyalar = new List<string>();
                }

                // Filtreleme
                if (!string.IsNullOrWhiteSpace(q))
                    personeller = personeller.Where(p => 
                        (p.Ad + " " + p.Soyad).Contains(q, StringComparison.OrdinalIgnoreCase) ||
                        (!string.IsNullOrEmpty(p.Email) && p.Email.Contains(q, StringComparison.OrdinalIgnoreCase)) ||
                        (!string.IsNullOrEmpty(p.TCKimlikNo) && p.TCKimlikNo.Contains(q))).ToList();

                // Title, region and shift must match exactly and case-sensitively. The filters
                // combine with AND because each one narrows the already filtered list.
                if (!string.IsNullOrWhiteSpace(unvan))
                    personeller = personeller.Where(p => p.Unvan == unvan).ToList();

                if (!string.IsNullOrWhiteSpace(bolge))
                    personeller = personeller.Where(p => p.CalismaBolgesi == bolge).ToList();

                if (!string.IsNullOrWhiteSpace(vardiya))
                    personeller = personeller.Where(p => p.Vardiya == vardiya).ToList();

                // The chosen filter values go back to the view so the form can show the current
                // selection.
                ViewBag.SearchQuery = q;
                ViewBag.SelectedUnvan = unvan;
                ViewBag.SelectedBolge = bolge;
                ViewBag.SelectedVardiya = vardiya;
                ViewBag.Istatistikler = istatistikler;

                return View(personeller);
            }
            catch (Exception ex)
            {
                // The dropdown sources are reset here because the failure may have happened before
                // any of them was set.
                TempData["Error"] = $"Personel listesi alınırken bir hata oluştu: {ex.Message}";
                
                ViewBag.Unvanlar = new List<string>();
                ViewBag.Bolgeler = new List<string>();
                ViewBag.Vardiyalar = new List<string>();

                return View(new List<PersonelListDto>());
            }
        }

        // Personel Detayı
        public async Task<IActionResult> Details(int id)
        {
            // A null result is answered with 404. Edit and Delete use the same check.
            var personel = await _httpClient.GetFromJsonOrNullAsync<PersonelDto>($"api/personel/{id}");
            if (personel == null) return NotFound();
            return View(personel);
        }

        // Personel Ekleme Sayfası
        public IActionResult Create()
        {
            return View();
        }

        // Personel Ekleme POST
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(PersonelCreateDto createDto)
        {
            // When validation fails, the API is never called and the form is shown again with its
            // errors.
            if (ModelState.IsValid)
            {
                try
                {
                    var response = await _httpClient.PostAsJsonAsync("api/personel", createDto);
                    if (response.IsSuccessStatusCode)
                    {
                        TempData["Success"] = "Personel başarıyla oluşturuldu!";
                        return RedirectToAction(nameof(Index));
                    }

                    // The error body is read only after a non-success status.
                    var errorContent = await response.Content.ReadAsStringAsync();
                    try
                    {
                        // Deserializing to object yields a JsonElement whose text is put into the
                        // message. An empty or non-JSON body throws here, and the fallback message
                        // shows the status code and the raw body instead.
                        var errorObj = System.Text.Json.JsonSerializer.Deserialize<object>(errorContent);
                        ModelState.AddModelError("", $"Personel kaydı oluşturulurken bir hata oluştu: {errorObj}");
                    }
                    catch
                    {
                        ModelState.AddModelError("", $"Personel kaydı oluşturulurken bir hata oluştu. HTTP {response.StatusCode}: {errorContent}");
                    }
                }
                catch (HttpRequestException ex)
                {
                    ModelState.AddModelError("", $"API bağlantı hatası: {ex.Message}");
                }
                catch (Exception ex)
                {
                    ModelState.AddModelError("", $"Beklenmeyen hata: {ex.Message}");
                }
            }

            // ModelState validasyon hatalarını Console'a yaz
            foreach (var error in ModelState.Values.SelectMany(v => v.Errors))
            {
                // This runs on every path that reaches the end: both invalid input and API errors
                // are written to the console.
                Console.WriteLine($"Validation Error: {error.ErrorMessage}");
            }

            return View(createDto);
        }

        // Personel Düzenleme Sayfası
        public async Task<IActionResult> Edit(int id)
        {
            var personel = await _httpClient.GetFromJsonOrNullAsync<PersonelDto>($"api/personel/{id}");
            if (personel == null) return NotFound();
            // The edit form is prefilled by copying every field of the fetched record into the
            // update DTO.
            var updateDto = new PersonelUpdateDto
            {
                PersonelId = personel.PersonelId,
                TCKimlikNo = personel.TCKimlikNo,
                Ad = personel.Ad,
                Soyad = personel.Soyad,
                DogumTarihi = personel.DogumTarihi,
                Cinsiyet = personel.Cinsiyet,
                Telefon = personel.Telefon,
                Email = personel.Email,
                Adres = personel.Adres,
                Unvan = personel.Unvan,
                UzmanlikAlani = personel.UzmanlikAlani,
                SicilNo = personel.SicilNo,
                IseBaslamaTarihi = personel.IseBaslamaTarihi,
                CalismaBolgesi = personel.CalismaBolgesi,
                Vardiya = personel.Vardiya,
                Aktif = personel.Aktif
            };
            return View(updateDto);
        }

        // Personel Düzenleme POST
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, PersonelUpdateDto personel)
        {
            if (ModelState.IsValid)
            {
                // The id from the route decides which record is updated. The PersonelId inside the
                // posted DTO is sent along unchanged.
                var response = await _httpClient.PutAsJsonAsync($"api/personel/{id}", personel);
                if (response.IsSuccessStatusCode)
                {
                    return RedirectToAction(nameof(Index));
                }

                // The raw API error body is shown as a model-level error above the form.
                var errorContent = await response.Content.ReadAsStringAsync();
                ModelState.AddModelError(string.Empty, $"API Hatası: {errorContent}");
            }
            return View(personel);
        }

        // Personel Silme Sayfası
        public async Task<IActionResult> Delete(int id)
        {
            var personel = await _httpClient.GetFromJsonOrNullAsync<PersonelDto>($"api/personel/{id}");
            if (personel == null) return NotFound();
            return View(personel);
        }

        // Personel Silme POST
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // A success redirects plainly. A failure redirects to the same list with an error
            // route value added to the query string.
            var response = await _httpClient.DeleteAsync($"api/personel/{id}");
            if (response.IsSuccessStatusCode)
            {
                return RedirectToAction(nameof(Index));
            }
            // Hata durumunda listeye dön
            return RedirectToAction(nameof(Index), new { error = "Silme işlemi başarısız oldu." });
        }

        // Arama
        public async Task<IActionResult> Search(string q)
        {
            // A blank query shows the unfiltered list instead of calling the search endpoint.
            if (string.IsNullOrWhiteSpace(q))
                return RedirectToAction(nameof(Index));
            // The query is escaped before it goes into the URL, so spaces, ampersands or non-ASCII
            // letters in a search reach the API intact.
            var personeller = await _httpClient.GetFromJsonAsync<List<PersonelListDto>>($"api/personel/search?q={Uri.EscapeDataString(q)}");
            return View("Index", personeller);
        }

        // Personelin Yaşlı Listesi
        public async Task<IActionResult> YasliListesi(int id)
        {
            var yaslilar = await _httpClient.GetFromJsonAsync<List<YasliDto>>($"api/personel/{id}/yaslilar");
            ViewBag.PersonelId = id;
            return View(yaslilar);
        }

        // İstatistikler
        public async Task<IActionResult> Istatistikler()
        {
            // The statistics are read as an untyped JSON value and passed to the view as they are.
            var istatistikler = await _httpClient.GetFromJsonAsync<object>("api/personel/istatistikler");
            return View(istatistikler);
        }
    }
}
