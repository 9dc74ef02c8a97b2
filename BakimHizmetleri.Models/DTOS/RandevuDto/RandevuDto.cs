/*
 * Appointment as returned to callers; RandevuService builds it inside its query, so only these
 * columns are read from the database.
 */
namespace BakimHizmetleri.Models.DTOS.RandevuDto
{
    public class RandevuDto
    {
        public int RandevuId { get; set; }
        public int PersonelId { get; set; }
        public int YasliId { get; set; }
        public DateTime RandevuTarihi { get; set; }
        public string RandevuTuru { get; set; }
        public string Aciklama { get; set; }
        public string Durum { get; set; }
        public DateTime KayitTarihi { get; set; }
        public DateTime? GuncellemeTarihi { get; set; }
    }
}
