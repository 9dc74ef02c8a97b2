/*
 * One stored priority-calculation result per row: the score, the category, when it was computed
 * and the recommendation text.
 */
using System;

namespace BakimHizmetleri.Models.DTOS.YasliOncelikDto
{
    public class OncelikHesaplamaGecmisiDto
    {
        public int Id { get; set; }
        public int YasliId { get; set; }
        public int HesaplananPuan { get; set; }
        public int Kategori { get; set; }
        public DateTime HesaplamaTarihi { get; set; }
        public string Oneri { get; set; }
    }
}
