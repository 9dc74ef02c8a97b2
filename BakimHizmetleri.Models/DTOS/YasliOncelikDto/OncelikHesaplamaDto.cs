/*
 * Result of a priority calculation for one person: the score, the new category, whether the
 * category changed, the steps taken and a recommendation.
 */
using System;

namespace BakimHizmetleri.Models.DTOS.YasliOncelikDto
{
    public class OncelikHesaplamaDto
    {
        public int YasliId { get; set; }
        public int HesaplananPuan { get; set; }
        public int YeniKategori { get; set; }
        public bool KategoriDegisti { get; set; }
        /// <summary>
        /// No initialiser, so this list is null until it is assigned.
        /// </summary>
        public List<string> HesaplamaDetaylari { get; set; }
        public DateTime HesaplamaTarihi { get; set; }
        public string Oneri { get; set; }
        public string Aciklama { get; set; }
    }
}
