using System.Net;
using System.Net.Http.Json;

namespace BakimHizmetleri.WebMVC.Controllers
{
    /// <summary>
    /// GetFromJsonAsync for one record, where a record the API does not hold (404, or 204 with no
    /// body) reads as null instead of throwing, so that the pages answer NotFound.
    /// </summary>
    public static class HttpClientExtensions
    {
        public static async Task<T> GetFromJsonOrNullAsync<T>(this HttpClient client, string url) where T : class
        {
            var response = await client.GetAsync(url);
            if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.NoContent)
                return null;
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<T>();
        }
    }
}
