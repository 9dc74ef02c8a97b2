/*
 * One point in a person's priority history: the score and category at an assessment date, with an
 * optional note.
 */
using System;

namespace BakimHizmetleri.Models.DTOS.YasliOncelikDto
{
    public class OncelikTrendDto
    {
        public int YasliId { get; set; }
        public int OncelikPuan { get; set; }
        public int OncelikKategorisi { get; set; }
        public DateTime DegerlendirmeTarihi { get; set; }
        public string? Aciklama { get; set; }
    }
}
