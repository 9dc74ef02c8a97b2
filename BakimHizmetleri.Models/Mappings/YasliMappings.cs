/*
 * Extension methods that copy values between the Yasli, YasliDetay and YasliOncelik entities and
 * their DTOs. Reads go from entity to DTO and compute display values on the way: the full name,
 * the age through YasliHelper.YasHesapla, and the day count and stale flag for assessments. Writes
 * go from DTO to entity through UpdateFromDto, which both edits and creation use (creation calls
 * it on a fresh instance), so a field copied there is copied on both paths. Navigation properties
 * are read as they were loaded, and none of these methods loads data.
 */
using BakimHizmetleri.Models;
using BakimHizmetleri.Models.DTOS.YasliDetayDto;
using BakimHizmetleri.Models.DTOS.YasliDto;
using BakimHizmetleri.Models.DTOS.YasliOncelikDto;
using BakimHizmetleri.Models.Helpers;

namespace BakimHizmetleri.Business.Mappings
{
    /// <summary>
    /// Entity and DTO conversions for Yasli, YasliDetay and YasliOncelik.
    /// </summary>
    public static class YasliMappings
    {
        /// <summary>
        /// Builds the detailed view; YasliDetay and YasliOncelikler must already be loaded for
        /// those parts to be filled.
        /// </summary>
        public static YasliDto ToDto(this Yasli yasli)
        {
            return new YasliDto
            {
                YasliId = yasli.YasliId,
                TCKimlikNo = yasli.TCKimlikNo,
                Ad = yasli.Ad,
                Soyad = yasli.Soyad,
                AdSoyad = yasli.Ad + " " + yasli.Soyad,
                DogumTarihi = yasli.DogumTarihi,
                Yas = YasliHelper.YasHesapla(yasli.DogumTarihi),
                Cinsiyet = yasli.Cinsiyet,
                Telefon = yasli.Telefon,
                Adres = yasli.Adres,
                YakinAdiSoyadi = yasli.YakinAdiSoyadi,
                YakinTelefon = yasli.YakinTelefon,
                YasamDurumu = yasli.YasamDurumu,
                HareketDurumu = yasli.HareketDurumu,
                KayitTarihi = yasli.KayitTarihi,
                Aktif = yasli.Aktif,
                YasliDetay = yasli.YasliDetay,
                Oncelikler = yasli.YasliOncelikler?.Select(o => new CreateYasliOncelikDto
                {
                    YasliId = o.YasliId,
                    OncelikPuan = o.OncelikPuan,
                    OncelikKategorisi = o.OncelikKategorisi,
                    DegerlendirmeTarihi = o.DegerlendirmeTarihi,
                    BirSonrakiDeğerlendirmeTarihi = o.BirSonrakiDeğerlendirmeTarihi,
                    Aciklama = o.Aciklama,
                    YasliDetayId = o.YasliDetayId
                }).ToList()
            };
        }

        /// <summary>
        /// Flat row for lists. It reads no navigation property, so it works on clients loaded
        /// without includes, and Kategori stays unset.
        /// </summary>
        public static YasliListDto ToListDto(this Yasli yasli)
        {
            return new YasliListDto
            {
                YasliId = yasli.YasliId,
                Ad = yasli.Ad,
                Soyad = yasli.Soyad,
                TCKimlikNo = yasli.TCKimlikNo,
                Yas = YasliHelper.YasHesapla(yasli.DogumTarihi),
                Cinsiyet = yasli.Cinsiyet,
                Telefon = yasli.Telefon,
                Adres = yasli.Adres,
                YasamDurumu = yasli.YasamDurumu,
                HareketDurumu = yasli.HareketDurumu,
                Aktif = yasli.Aktif,
                DogumTarihi = yasli.DogumTarihi,
                YakinAdiSoyadi = yasli.YakinAdiSoyadi,
                YakinTelefon = yasli.YakinTelefon
            };
        }

        /// <summary>
        /// Kategori is that of the newest assessment, or null when there is none.
        /// </summary>
        public static YasliListDto ToListDtoWithKategori(this Yasli yasli)
        {
            var dto = yasli.ToListDto();
            // Sorts by DegerlendirmeTarihi, newest first, and takes the first. For example, with a
            // category-2 assessment and a newer category-1 one, Kategori is 1. Both ?. operators
            // give null, one for a null collection and one for an empty collection.
            dto.Kategori = yasli.YasliOncelikler?.OrderByDescending(o => o.DegerlendirmeTarihi).FirstOrDefault()?.OncelikKategorisi;
            return dto;
        }

        /// <summary>
        /// Copies the editable fields only. YasliId, Aktif and KayitTarihi are left as they are, so
        /// an edit cannot change them through this path.
        /// </summary>
        public static void UpdateFromDto(this Yasli yasli, YasliCreateDto dto)
        {
            yasli.TCKimlikNo = dto.TCKimlikNo;
            yasli.Ad = dto.Ad;
            yasli.Soyad = dto.Soyad;
            yasli.DogumTarihi = dto.DogumTarihi;
            yasli.Cinsiyet = dto.Cinsiyet;
            yasli.Telefon = dto.Telefon;
            yasli.Adres = dto.Adres;
            yasli.YakinAdiSoyadi = dto.YakinAdiSoyadi;
            yasli.YakinTelefon = dto.YakinTelefon;
            yasli.YasamDurumu = dto.YasamDurumu;
            yasli.HareketDurumu = dto.HareketDurumu;
        }

        /// <summary>
        /// A new client starts active, registered now.
        /// </summary>
        public static Yasli ToModel(this YasliCreateDto dto)
        {
            // The registration time is local server time from DateTime.Now.
            var yasli = new Yasli { Aktif = true, KayitTarihi = DateTime.Now };
            // The copy does not touch Aktif or KayitTarihi, so the values set above survive it.
            yasli.UpdateFromDto(dto);
            return yasli;
        }

        /// <summary>
        /// Includes ID, which neither ToModel nor UpdateFromDto writes, so the form can point back
        /// at the record on update.
        /// </summary>
        public static YasliDetayUpdateDto ToUpdateDto(this YasliDetay detay)
        {
            return new YasliDetayUpdateDto
            {
                ID = detay.ID,
                YasliId = detay.YasliId,
                Diyabet = detay.Diyabet,
                Hipertansiyon = detay.Hipertansiyon,
                KalpHastaligi = detay.KalpHastaligi,
                KOAH = detay.KOAH,
                Demans = detay.Demans,
                Kanser = detay.Kanser,
                EngellilikRaporuVar = detay.EngellilikRaporuVar,
                EngellilikOrani = detay.EngellilikOrani,
                EngellilikTuru = detay.EngellilikTuru,
                DigerHastaliklar = detay.DigerHastaliklar,
                Ilaclar = detay.Ilaclar,
                BeyinFonksiyonDurumu = detay.BeyinFonksiyonDurumu,
                BeslenmeDurumu = detay.BeslenmeDurumu,
                EkNotlar = detay.EkNotlar
            };
        }

        public static void UpdateFromDto(this YasliDetay detay, YasliDetayCreateDto dto)
        {
            // YasliId is copied too, so an update can move the record to another client. EF Core
            // puts a unique index on a one-to-one foreign key, so the save fails if that client
            // already has a detail record.
            detay.YasliId = dto.YasliId;
            detay.Diyabet = dto.Diyabet;
            detay.Hipertansiyon = dto.Hipertansiyon;
            detay.KalpHastaligi = dto.KalpHastaligi;
            detay.KOAH = dto.KOAH;
            detay.Demans = dto.Demans;
            detay.Kanser = dto.Kanser;
            detay.EngellilikRaporuVar = dto.EngellilikRaporuVar;
            detay.EngellilikOrani = dto.EngellilikOrani;
            detay.EngellilikTuru = dto.EngellilikTuru;
            detay.DigerHastaliklar = dto.DigerHastaliklar;
            detay.Ilaclar = dto.Ilaclar;
            detay.BeyinFonksiyonDurumu = dto.BeyinFonksiyonDurumu;
            detay.BeslenmeDurumu = dto.BeslenmeDurumu;
            detay.EkNotlar = dto.EkNotlar;
        }

        public static YasliDetay ToModel(this YasliDetayCreateDto dto)
        {
            // Starts empty and takes every field from the form; ID stays at its default.
            var detay = new YasliDetay();
            detay.UpdateFromDto(dto);
            return detay;
        }

        public static YasliOncelikDto ToDto(this YasliOncelik oncelik)
        {
            // Whole days since the assessment, truncated toward zero. An assessment 10.7 days ago
            // gives 10, and a future date gives zero or less; for example, 0.5 days ahead gives 0.
            var gunSayisi = (int)(DateTime.Now - oncelik.DegerlendirmeTarihi).TotalDays;
            return new YasliOncelikDto
            {
                Id = oncelik.Id,
                YasliId = oncelik.YasliId,
                YasliDetayId = oncelik.YasliDetayId,
                YasliAdSoyad = oncelik.Yasli == null ? null : oncelik.Yasli.Ad + " " + oncelik.Yasli.Soyad,
                OncelikPuan = oncelik.OncelikPuan,
                OncelikKategorisi = oncelik.OncelikKategorisi,
                DegerlendirmeTarihi = oncelik.DegerlendirmeTarihi,
                BirSonrakiDegerlendirmeTarihi = oncelik.BirSonrakiDeğerlendirmeTarihi,
                Aciklama = oncelik.Aciklama,
                KayitTarihi = oncelik.KayitTarihi,
                GunSayisi = gunSayisi,
                YenilenmeLiMi = oncelik.DegerlendirmeTarihi < DateTime.Now.AddYears(-1)
            };
        }

        /// <summary>
        /// Id, YasliId and KayitTarihi are not copied, so an update keeps the assessment on the
        /// same client.
        /// </summary>
        public static void UpdateFromDto(this YasliOncelik oncelik, UpdateYasliOncelikDto dto)
        {
            oncelik.OncelikPuan = dto.OncelikPuan;
            oncelik.OncelikKategorisi = dto.OncelikKategorisi;
            oncelik.DegerlendirmeTarihi = dto.DegerlendirmeTarihi;
            oncelik.BirSonrakiDeğerlendirmeTarihi = dto.BirSonrakiDeğerlendirmeTarihi;
            oncelik.Aciklama = dto.Aciklama;
            oncelik.YasliDetayId = dto.YasliDetayId;
        }

        /// <summary>
        /// Sets neither Id nor KayitTarihi, which leaves both at their defaults.
        /// </summary>
        public static YasliOncelik ToModel(this CreateYasliOncelikDto dto)
        {
            return new YasliOncelik
            {
                YasliId = dto.YasliId,
                OncelikPuan = dto.OncelikPuan,
                OncelikKategorisi = dto.OncelikKategorisi,
                DegerlendirmeTarihi = dto.DegerlendirmeTarihi,
                BirSonrakiDeğerlendirmeTarihi = dto.BirSonrakiDeğerlendirmeTarihi,
                Aciklama = dto.Aciklama,
                YasliDetayId = dto.YasliDetayId
            };
        }
    }
}
