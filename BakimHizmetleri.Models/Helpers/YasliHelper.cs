namespace BakimHizmetleri.Models.Helpers
{
    public class YasliHelper
    {
        /// <summary>
        /// Age in whole years. A year difference of 80 becomes 79 while this year's birthday is
        /// still ahead.
        /// </summary>
        public static int YasHesapla(DateTime dogumTarihi)
        {
            // Doğum tarihinden bugüne kadar olan fark
            var bugun = DateTime.Today;
            int yas = bugun.Year - dogumTarihi.Year;

            // Henüz yaş gelmediyse 1 çıkar
            // (Yıldönümü geçmediyse)
            if (dogumTarihi.Date > bugun.AddYears(-yas))
                yas--;

            return yas;
        }

        /// <summary>
        /// Masks only values of exactly 11 characters. Anything else, including null, is returned
        /// unchanged. Shows 3 characters, then 4 stars, then the last 4.
        /// </summary>
        public static string TCMaskele(string tcKimlikNo)
        {
            if (string.IsNullOrEmpty(tcKimlikNo) || tcKimlikNo.Length != 11)
                return tcKimlikNo;

            // İlk 3 ve son 4 haneyi açık, ortası maskele
            return tcKimlikNo.Substring(0, 3) + "****" + tcKimlikNo.Substring(7);
        }

        /// <summary>
        /// Masks only 11-character numbers, such as 0 plus 10 digits. It keeps the first 4 and last
        /// 3 and hides 4. Other lengths are returned unchanged.
        /// </summary>
        public static string TelefonMaskele(string telefon)
        {
            if (string.IsNullOrEmpty(telefon) || telefon.Length != 11)
                return telefon;

            // İlk 4 ve son 3 haneyi açık, ortası maskele
            return telefon.Substring(0, 4) + "****" + telefon.Substring(telefon.Length - 3);
        }
    }
}
