/*
 * Serves elderly-care priority records: it maps entities from the unit of work's YasliOncelik
 * repository to DTOs, runs most queries as direct pass-throughs, and calls SaveAsync after each
 * add, update or delete. Creation paths first check that the Yasli record exists, then stamp
 * timestamps with local server time. A rule-based scorer reads the Yasli row and, when present,
 * its YasliDetay row, adds points per risk factor, and maps the total to a category from 1 to 4.
 * If there is no YasliDetay row, a smaller fallback scorer with lower thresholds runs instead.
 * Several rule methods compare against the current priority record to report whether a score,
 * level or category has changed.
 */
using BakimHizmetleri.Business.Mappings;
using BakimHizmetleri.Data.Repository.IRepository;
using BakimHizmetleri.Models;
using BakimHizmetleri.Models.DTOS.YasliOncelikDto;
using BakimHizmetleri.Models.Helpers;
using BakimHizmetleri.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace BakimHizmetleri.Services.Implementations
{
    public class YasliOncelikService : IYasliOncelikService
    {
        /// <summary>
        /// Every repository call and every SaveAsync goes through this one unit of work, so a write
        /// becomes persistent only when the SaveAsync that follows it completes.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public YasliOncelikService(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        // TEMEL CRUD İŞLEMLERİ
        public async Task<YasliOncelikDto?> GetByIdAsync(int id)
        {
            var oncelik = await _unitOfWork.YasliOncelik.GetByIdAsync(id);
            // The null-conditional means an unknown id yields null instead of throwing, so callers
            // must handle a null DTO.
            return oncelik?.ToDto();
        }

        public async Task<List<YasliOncelikDto>> GetAllAsync()
        {
            var oncelikler = await _unitOfWork.YasliOncelik.GetAllAsync();
            // Each entity is converted with ToDto into a new list, in the order the repository
            // returned them.
            return oncelikler.Select(o => o.ToDto()).ToList();
        }

        public async Task<YasliOncelikDto?> GetGuncelOncelikByYasliIdAsync(int yasliId)
        {
            // Returns the repository's notion of the "current" record for this elder; the rule
            // methods further down use this same query as their baseline.
            var oncelik = await _unitOfWork.YasliOncelik.GetGuncelOncelikByYasliIdAsync(yasliId);
            return oncelik?.ToDto();
        }

        public async Task<List<YasliOncelikDto>> GetOncelikGecmisiByYasliIdAsync(int yasliId)
        {
            var gecmis = await _unitOfWork.YasliOncelik.GetOncelikGecmisiByYasliIdAsync(yasliId);
            return gecmis.Select(g => g.ToDto()).ToList();
        }

        public async Task<YasliOncelikDto> CreateAsync(CreateYasliOncelikDto dto)
        {
            // The elder must exist before anything is mapped, so no priority row is ever added for
            // an unknown YasliId; a missing elder throws InvalidOperationException.
            var yasli = await _unitOfWork.Yasli.GetByIdAsync(dto.YasliId);
            if (yasli == null)
                throw new InvalidOperationException("Yaşlı kaydı bulunamadı!");

            var oncelik = dto.ToModel();
            // KayitTarihi is always overwritten with local server time, whatever ToModel produced
            // from the DTO.
            oncelik.KayitTarihi = DateTime.Now;

            // Değerlendirme tarihi set edilmemişse otomatik ata
            if (oncelik.DegerlendirmeTarihi == default(DateTime))
                oncelik.DegerlendirmeTarihi = DateTime.Now;

            // The entity is added and saved, then the same instance is mapped back to a DTO after
            // SaveAsync returns.
            await _unitOfWork.YasliOncelik.AddAsync(oncelik);
            await _unitOfWork.SaveAsync();
            return oncelik.ToDto();
        }

        public async Task<YasliOncelikDto> UpdateAsync(int id, UpdateYasliOncelikDto dto)
        {
            // A missing record throws here, while DeleteAsync reports the same case by returning
            // false.
            var mevcut = await _unitOfWork.YasliOncelik.GetByIdAsync(id);
            if (mevcut == null)
                throw new InvalidOperationException("Öncelik kaydı bulunamadı!");

            // UpdateFromDto changes the loaded entity in place; UpdateAsync and SaveAsync then
            // persist those changes.
            mevcut.UpdateFromDto(dto);
            await _unitOfWork.YasliOncelik.UpdateAsync(mevcut);
            await _unitOfWork.SaveAsync();
            return mevcut.ToDto();
        }

        public async Task<bool> DeleteAsync(int id)
        {
            // Returns false without touching the store when the id is unknown, and true only after
            // the delete has been saved.
            var oncelik = await _unitOfWork.YasliOncelik.GetByIdAsync(id);
            if (oncelik == null)
                return false;

            await _unitOfWork.YasliOncelik.DeleteAsync(oncelik);
            await _unitOfWork.SaveAsync();
            return true;
        }

        // ÖNCELİK KATEGORİSİ SORGULARI
        public async Task<List<YasliOncelikDto>> GetByOncelikKategorisiAsync(int oncelikKategorisi)
        {
            var liste = await _unitOfWork.YasliOncelik.GetByOncelikKategorisiAsync(oncelikKategorisi);
            return liste.Select(l => l.ToDto()).ToList();
        }

        // YÜKSEK/DÜŞÜK ÖNCELİKLİ YAŞLILAR
        public async Task<List<YasliOncelikDto>> GetYuksekOncelikliYaslilarAsync(int minOncelikPuan = 80)
        {
            // The threshold reaches the repository unchanged; GetKritikOncelikliYaslilarAsync
            // reuses this same query with a default of 90.
            var liste = await _unitOfWork.YasliOncelik.GetYuksekOncelikliYaslilarAsync(minOncelikPuan);
            return liste.Select(l => l.ToDto()).ToList();
        }

        public async Task<List<YasliOncelikDto>> GetDusukOncelikliYaslilarAsync(int maxOncelikPuan = 30)
        {
            // The default ceiling is 30 and is passed to the repository as given.
            var liste = await _unitOfWork.YasliOncelik.GetDusukOncelikliYaslilarAsync(maxOncelikPuan);
            return liste.Select(l => l.ToDto()).ToList();
        }

        // DEĞERLENDİRME SORGULARI
        public async Task<List<YasliOncelikDto>> GetBugunkuDegerlendirmelerAsync()
        {
            var liste = await _unitOfWork.YasliOncelik.GetBugunkuDegerlendirmelerAsync();
            return liste.Select(l => l.ToDto()).ToList();
        }

        public async Task<List<YasliOncelikDto>> GetYakinDegerlendirmeGerekenlerAsync(int gunSayisi = 7)
        {
            // The default window is 7 days; the repository decides how the window is measured from
            // now.
            var liste = await _unitOfWork.YasliOncelik.GetYakinDegerlendirmeGerekenlerAsync(gunSayisi);
            return liste.Select(l => l.ToDto()).ToList();
        }

        public async Task<List<YasliOncelikDto>> GetDegerlendirmesiGecenlerAsync()
        {
            // This repository query also feeds GetDegerlendirmesiGecikenYaslilarAsync, which
            // narrows its results further with a tolerance.
            var liste = await _unitOfWork.YasliOncelik.GetDegerlendirmesiGecenlerAsync();
            return liste.Select(l => l.ToDto()).ToList();
        }

        // İSTATİSTİK VE RAPORLAMA
        public async Task<YasliOncelikIstatistikDto> GetOncelikIstatistikleriAsync()
        {
            // The five queries are awaited one after another, not concurrently, so calls on the
            // shared unit of work never overlap; the results are copied into the DTO without
            // changes.
            var kategoriStats = await _unitOfWork.YasliOncelik.GetOncelikKategorisiIstatistikleriAsync();
            var puanDagilimi = await _unitOfWork.YasliOncelik.GetOncelikPuanDagilimiAsync();
            var ortalamaPuan = await _unitOfWork.YasliOncelik.GetOrtalamaOncelikPuaniAsync();
            var toplamDegerlendirme = await _unitOfWork.YasliOncelik.GetToplamDegerlendirmeSayisiAsync();
            var buAyDegerlendirme = await _unitOfWork.YasliOncelik.GetBuAyDegerlendirmeSayisiAsync();

            return new YasliOncelikIstatistikDto
            {
                KategoriDagilimi = kategoriStats,
                PuanDagilimi = puanDagilimi,
                OrtalamaPuan = ortalamaPuan,
                ToplamDegerlendirmeSayisi = toplamDegerlendirme,
                BuAyDegerlendirmeSayisi = buAyDegerlendirme
            };
        }

        public async Task<List<OncelikTrendDto>> GetYasliOncelikTrendi(int yasliId, int sonKayitSayisi = 5)
        {
            // Projects each record into the lighter OncelikTrendDto by copying five fields rather
            // than calling ToDto; the repository picks which records form the last sonKayitSayisi
            // (default 5).
            var gecmis = await _unitOfWork.YasliOncelik.GetGecmisOncelikDegisiklikleriAsync(yasliId, sonKayitSayisi);

            return gecmis.Select(g => new OncelikTrendDto
            {
                YasliId = g.YasliId,
                OncelikPuan = g.OncelikPuan,
                OncelikKategorisi = g.OncelikKategorisi,
                DegerlendirmeTarihi = g.DegerlendirmeTarihi,
                Aciklama = g.Aciklama
            }).ToList();
        }

        /// <summary>
        /// This method and the statistic methods below it return repository values unchanged; five
        /// of them are the same queries that GetOncelikIstatistikleriAsync bundles.
        /// </summary>
        public async Task<Dictionary<int, int>> GetOncelikKategorisiIstatistikleriAsync()
        {
            return await _unitOfWork.YasliOncelik.GetOncelikKategorisiIstatistikleriAsync();
        }

        public async Task<Dictionary<string, int>> GetOncelikPuanDagilimiAsync()
        {
            return await _unitOfWork.YasliOncelik.GetOncelikPuanDagilimiAsync();
        }

        public async Task<double> GetOrtalamaOncelikPuaniAsync()
        {
            return await _unitOfWork.YasliOncelik.GetOrtalamaOncelikPuaniAsync();
        }

        /// <summary>
        /// Unlike the parameterless average, this one is filtered by category inside the
        /// repository.
        /// </summary>
        public async Task<double> GetOrtalamaOncelikPuaniByKategoriAsync(int kategoriId)
        {
            return await _unitOfWork.YasliOncelik.GetOrtalamaOncelikPuaniByKategoriAsync(kategoriId);
        }

        public async Task<int> GetToplamDegerlendirmeSayisiAsync()
        {
            return await _unitOfWork.YasliOncelik.GetToplamDegerlendirmeSayisiAsync();
        }

        public async Task<int> GetBuAyDegerlendirmeSayisiAsync()
        {
            return await _unitOfWork.YasliOncelik.GetBuAyDegerlendirmeSayisiAsync();
        }

        // ÖZEL ARAMA VE FİLTRELEME
        public async Task<YasliOncelikDto?> GetSonDegerlendirmeAsync(int yasliId)
        {
            // Null when the repository finds no evaluation for the elder.
            var sonDegerlendirme = await _unitOfWork.YasliOncelik.GetSonDegerlendirmeAsync(yasliId);
            return sonDegerlendirme?.ToDto();
        }

        public async Task<bool> OncelikGuncellemeBekliyorMuAsync(int yasliId)
        {
            // Passes the repository's answer through; OncelikDegerlendirmesiGerekenMiAsync below
            // applies its own date rules instead.
            return await _unitOfWork.YasliOncelik.OncelikGuncellemeBekliyorMuAsync(yasliId);
        }

        // KRİTİK ÖNCELİKLİ YAŞLILAR
        public async Task<List<YasliOncelikDto>> GetKritikDurumYaslilarAsync()
        {
            var liste = await _unitOfWork.YasliOncelik.GetKritikDurumYaslilarAsync();
            return liste.Select(l => l.ToDto()).ToList();
        }

        public async Task<List<YasliOncelikDto>> SearchByAciklamaAsync(string searchTerm)
        {
            var liste = await _unitOfWork.YasliOncelik.SearchByAciklamaAsync(searchTerm);
            return liste.Select(l => l.ToDto()).ToList();
        }

        // ÖNCELİK KONTROLÜ VE İŞ KURALLARI
        public async Task<bool> OncelikDegerlendirmesiGerekenMiAsync(int yasliId)
        {
            // Checks run in a fixed order: having no record at all means an evaluation is needed;
            // otherwise an explicit next date takes precedence over the 30-day default.
            var guncelOncelik = await _unitOfWork.YasliOncelik.GetGuncelOncelikByYasliIdAsync(yasliId);

            if (guncelOncelik == null) return true; // Hiç değerlendirme yoksa gerekli

            // Bir sonraki değerlendirme tarihi varsa ve geçmişse
            if (guncelOncelik.BirSonrakiDeğerlendirmeTarihi.HasValue)
            {
                // The comparison is inclusive, so a next date equal to now already counts as due.
                // Without a next date, a record evaluated 31 days ago gives 31 >= 30, which is
                // true.
                return guncelOncelik.BirSonrakiDeğerlendirmeTarihi.Value <= DateTime.Now;
            }

            // Yoksa son değerlendirmeden 30 gün geçmiş mi?
            return guncelOncelik.DegerlendirmeTarihi.AddDays(30) <= DateTime.Now;
        }

        public async Task<YasliOncelikDto> YeniDegerlendirmeOlusturAsync(int yasliId, int oncelikPuan, int oncelikKategorisi, string aciklama = null)
        {
            // The same existence check as CreateAsync; an unknown elder throws before any entity
            // is built.
            var yasli = await _unitOfWork.Yasli.GetByIdAsync(yasliId);
            if (yasli == null)
                throw new InvalidOperationException("Yaşlı kaydı bulunamadı!");

            // The entity is built directly instead of through ToDto mapping. It sets the next
            // evaluation 30 days ahead, which is the date OncelikDegerlendirmesiGerekenMiAsync
            // later compares against now.
            var yeniOncelik = new YasliOncelik
            {
                YasliId = yasliId,
                OncelikPuan = oncelikPuan,
                OncelikKategorisi = oncelikKategorisi,
                DegerlendirmeTarihi = DateTime.Now,
                BirSonrakiDeğerlendirmeTarihi = DateTime.Now.AddDays(30), // 30 gün sonra
                Aciklama = aciklama,
                KayitTarihi = DateTime.Now
            };

            await _unitOfWork.YasliOncelik.AddAsync(yeniOncelik);
            await _unitOfWork.SaveAsync();
            return yeniOncelik.ToDto();
        }

        // ARAMA VE FİLTRELEME
        public async Task<List<YasliOncelikDto>> GetOncelikAraligiAsync(int minPuan, int maxPuan)
        {
            // Both bounds go to the repository as given; the order of minPuan and maxPuan is not
            // checked here.
            var liste = await _unitOfWork.YasliOncelik.GetByOncelikPuanAraligi(minPuan, maxPuan);
            return liste.Select(l => l.ToDto()).ToList();
        }

        // ANALİTİK VE RAPORLAMA
        public async Task<double> GetOrtalamaOncelikPuaniAsync(int yasliId)
        {
            // This overload averages a single elder's full history in memory, unlike the
            // parameterless overload, which asks the repository.
            var gecmis = await _unitOfWork.YasliOncelik.GetOncelikGecmisiByYasliIdAsync(yasliId);
            // Average over ints yields a double, so scores of 70, 80 and 85 give about 78.33. An
            // empty history returns 0, because Average would throw on an empty sequence.
            return gecmis.Any() ? gecmis.Average(g => g.OncelikPuan) : 0;
        }

        public async Task<bool> OncelikPuaniDegistiMiAsync(int yasliId, int yeniPuan)
        {
            var guncelOncelik = await _unitOfWork.YasliOncelik.GetGuncelOncelikByYasliIdAsync(yasliId);
            // An elder with no current record is treated as changed, so callers receive true.
            if (guncelOncelik == null) return true;

            return guncelOncelik.OncelikPuan != yeniPuan;
        }

        // YÜKSEK ÖNCELİKLİ YAŞLILAR - ÖZEL
        public async Task<List<YasliOncelikDto>> GetKritikOncelikliYaslilarAsync(int kritikPuan = 90)
        {
            // Reuses the high-priority query with a stricter default of 90 instead of a separate
            // repository method.
            var liste = await _unitOfWork.YasliOncelik.GetYuksekOncelikliYaslilarAsync(kritikPuan);
            return liste.Select(l => l.ToDto()).ToList();
        }

        // TARİH BAZLI ANALİZ
        public async Task<List<YasliOncelikDto>> GetGecmisOncelikDegisiklikleriAsync(int yasliId, int kayitSayisi = 10)
        {
            // The default is 10 records; ordering and limiting happen in the repository.
            var degisiklikler = await _unitOfWork.YasliOncelik.GetGecmisOncelikDegisiklikleriAsync(yasliId, kayitSayisi);
            return degisiklikler.Select(d => d.ToDto()).ToList();
        }

        // ÖNCELİK SEVİYESİ işlemleri
        public async Task<string> GetOncelikSeviyesiAsync(int oncelikPuan)
        {
            // Arms are tested top to bottom with inclusive upper bounds: 30 gives Düşük, 31 gives
            // Orta, 80 gives Yüksek and 81 gives Kritik. Negative values fall into Düşük.
            return oncelikPuan switch
            {
                <= 30 => "Düşük",
                <= 60 => "Orta",
                <= 80 => "Yüksek",
                _ => "Kritik"
            };
        }

        public async Task<bool> OncelikSeviyesiDegistiMiAsync(int yasliId, int yeniPuan)
        {
            // This goes through the public DTO method rather than the repository, then compares
            // level labels, not raw scores.
            var guncel = await GetGuncelOncelikByYasliIdAsync(yasliId);
            if (guncel == null) return true;

            var eskiSeviye = await GetOncelikSeviyesiAsync(guncel.OncelikPuan);
            var yeniSeviye = await GetOncelikSeviyesiAsync(yeniPuan);

            // Moving from 65 to 75 stays in Yüksek and returns false; moving from 60 to 61 crosses
            // from Orta to Yüksek and returns true.
            return eskiSeviye != yeniSeviye;
        }

        // PERFORMANS İŞLEMLERİ
        public async Task<List<YasliOncelikDto>> GetDegerlendirmesiGecikenYaslilarAsync(int gunToleransi = 7)
        {
            var gecenler = await _unitOfWork.YasliOncelik.GetDegerlendirmesiGecenlerAsync();

            // Records without a next evaluation date are dropped even if the repository returned
            // them. With the default tolerance of 7, a next date 10 days ago is included, because
            // 10 minus 7 leaves it 3 days past; a next date 5 days ago is not.
            var gecikmiş = gecenler.Where(g =>
                g.BirSonrakiDeğerlendirmeTarihi.HasValue &&
                g.BirSonrakiDeğerlendirmeTarihi.Value.AddDays(gunToleransi) < DateTime.Now);

            return gecikmiş.Select(g => g.ToDto()).ToList();
        }
        
        /// <summary>
        /// Builds a score report without saving anything; callers decide whether to persist the new
        /// category.
        /// </summary>
        public async Task<OncelikHesaplamaDto> YasliOncelikHesaplama(int yasliId)
        {
            var yasli = await _unitOfWork.Yasli.GetByIdAsync(yasliId);
            // An unknown elder throws here, before the detail lookup.
            if (yasli == null)
                throw new InvalidOperationException("Yaşlı kaydı bulunamadı!");

            // YasliDetay bilgilerini getir
            var yasliDetay = await _unitOfWork.YasliDetay.FirstOrDefaultAsync(d => d.YasliId == yasliId);
            // With no YasliDetay row, the fallback scorer uses only the Yasli fields and has its
            // own thresholds.
            if (yasliDetay == null)
            {
                // YasliDetay yoksa, temel hesaplama yap
                return await YasliOncelikHesaplamaTemel(yasli);
            }

            // puan accumulates points; detaylar records one line per factor that applied, in
            // scoring order, and is returned and printed as is.
            int puan = 0;
            var detaylar = new List<string>();

            // 1. YAŞ PUANI
            int yas = YasliHelper.YasHesapla(yasli.DogumTarihi);
            // The age bands are exclusive, so only the highest matching band adds points; under 75
            // adds nothing.
            if (yas >= 85)
            {
                puan += 3;
                detaylar.Add("Yaş >= 85 (+3)");
            }
            else if (yas >= 80)
            {
                puan += 2;
                detaylar.Add("Yaş 80-84 (+2)");
            }
            else if (yas >= 75)
            {
                puan += 1;
                detaylar.Add("Yaş 75-79 (+1)");
            }

            // 2. SAĞLIK DURUMU PUANI
            if (yasliDetay.Diyabet)
            {
                // The six health flags are independent and can all add up, to at most 8 points
                // together.
                puan += 1;
                detaylar.Add("Diyabet (+1)");
            }

            if (yasliDetay.Hipertansiyon)
            {
                puan += 1;
                detaylar.Add("Hipertansiyon (+1)");
            }

            if (yasliDetay.KalpHastaligi)
            {
                puan += 1;
                detaylar.Add("Kalp Hastalığı (+1)");
            }

            if (yasliDetay.KOAH)
            {
                puan += 1;
                detaylar.Add("KOAH (+1)");
            }

            if (yasliDetay.Demans)
            {
                puan += 2;
                detaylar.Add("Demans (+2)");
            }

            if (yasliDetay.Kanser)
            {
                puan += 2;
                detaylar.Add("Kanser (+2)");
            }

            // 3. ENGELLİLIK DURUMU PUANI
            if (yasliDetay.EngellilikRaporuVar)
            {
                // Only elders with a report score here; a rate below 1 adds nothing, while a
                // report with no rate at all adds 1.
                if (yasliDetay.EngellilikOrani.HasValue)
                {
                    if (yasliDetay.EngellilikOrani >= 70)
                    {
                        puan += 3;
                        detaylar.Add("Ağır Engellilik (>=70%) (+3)");
                    }
                    else if (yasliDetay.EngellilikOrani >= 40)
                    {
                        puan += 2;
                        detaylar.Add("Orta Engellilik (40-69%) (+2)");
                    }
                    else if (yasliDetay.EngellilikOrani >= 1)
                    {
                        puan += 1;
                        detaylar.Add("Hafif Engellilik (1-39%) (+1)");
                    }
                }
                else
                {
                    puan += 1;
                    detaylar.Add("Engellilik raporu var (+1)");
                }
            }

            // 4. HAREKET VE BAĞIMLILIK PUANI
            if (yasli.HareketDurumu == "Bağımlı")
            {
                // HareketDurumu is matched by exact, case-sensitive equality; any other value,
                // including null, adds nothing.
                puan += 3;
                detaylar.Add("Hareket Durumu: Bağımlı (+3)");
            }
            else if (yasli.HareketDurumu == "Destekli")
            {
                puan += 2;
                detaylar.Add("Hareket Durumu: Destekli (+2)");
            }

            // 5. YAŞAM DURUMU PUANI
            if (yasli.YasamDurumu == "Yalnız")
            {
                // Living alone adds 2, and only the exact value "Yalnız" matches.
                puan += 2;
                detaylar.Add("Yaşam Durumu: Yalnız (+2)");
            }

            // 6. BİLİŞSEL DURUM PUANI
            if (!string.IsNullOrEmpty(yasliDetay.BeyinFonksiyonDurumu))
            {
                // Contains is case-sensitive. This text check is separate from the Demans flag
                // above, so an elder with both scores +2 twice, 4 in total.
                if (yasliDetay.BeyinFonksiyonDurumu.Contains("Demans") || 
                    yasliDetay.BeyinFonksiyonDurumu.Contains("Alzheimer"))
                {
                    puan += 2;
                    detaylar.Add($"Beyin Fonksiyon Durumu: {yasliDetay.BeyinFonksiyonDurumu} (+2)");
                }
                else if (yasliDetay.BeyinFonksiyonDurumu.Contains("Hafif Unutkanlık"))
                {
                    puan += 1;
                    detaylar.Add("Beyin Fonksiyon Durumu: Hafif Unutkanlık (+1)");
                }
            }

            // 7. BESLENME DURUMU PUANI
            if (!string.IsNullOrEmpty(yasliDetay.BeslenmeDurumu))
            {
                // "Yutma Güçlüğü" is checked first, so text containing both phrases scores only
                // +2.
                if (yasliDetay.BeslenmeDurumu.Contains("Yutma Güçlüğü"))
                {
                    puan += 2;
                    detaylar.Add("Beslenme Durumu: Yutma Güçlüğü (+2)");
                }
                else if (yasliDetay.BeslenmeDurumu.Contains("Özel Diyet"))
                {
                    puan += 1;
                    detaylar.Add("Beslenme Durumu: Özel Diyet (+1)");
                }
            }

            // Öncelik Kategorisi Belirleme
            int kategori = 1;
            string oneri = "";

            // The highest possible total is 23. Example: age 86 (+3), Demans flag (+2), "Bağımlı"
            // (+3) and "Yalnız" (+2) give 10, which is at least 8 and below 12, so the category is
            // 3.
            if (puan >= 12)
            {
                kategori = 4; // Kritik
                oneri = "Kritik öncelik: Acil bakım ve takip önerilir.";
            }
            else if (puan >= 8)
            {
                kategori = 3; // Yüksek
                oneri = "Yüksek öncelik: Yakın takip ve düzenli bakım önerilir.";
            }
            else if (puan >= 5)
            {
                kategori = 2; // Normal
                oneri = "Normal öncelik: Düzenli kontrol önerilir.";
            }
            else
            {
                kategori = 1; // Düşük
                oneri = "Düşük öncelik: Standart takip yeterli.";
            }

            // The description lists the score, the category name, a bulleted line for each detail,
            // and the recommendation, with blank lines between sections.
            var aciklama = new StringBuilder();
            aciklama.AppendLine($"Öncelik Puanı: {puan}");
            aciklama.AppendLine($"Kategori: {GetKategoriAdi(kategori)}");
            aciklama.AppendLine();
            aciklama.AppendLine("Hesaplama Detayları:");
            foreach (var detay in detaylar)
            {
                aciklama.AppendLine($"• {detay}");
            }
            aciklama.AppendLine();
            aciklama.AppendLine($"Öneri: {oneri}");

            // Mevcut önceliği kontrol et (kategori değişimi için)
            var sonOncelik = await _unitOfWork.YasliOncelik.GetGuncelOncelikByYasliIdAsync(yasliId);
            // kategoriDegisti is true when no earlier record exists, or when the stored category
            // differs from the one just computed.
            bool kategoriDegisti = sonOncelik == null || sonOncelik.OncelikKategorisi != kategori;

            return new OncelikHesaplamaDto
            {
                YasliId = yasliId,
                HesaplananPuan = puan,
                YeniKategori = kategori,
                KategoriDegisti = kategoriDegisti,
                HesaplamaDetaylari = detaylar,
                HesaplamaTarihi = DateTime.Now,
                Oneri = oneri,
                Aciklama = aciklama.ToString()
            };
        }

        /// <summary>
        /// Fallback scorer used only when the elder has no YasliDetay row; it scores just age,
        /// movement and living situation.
        /// </summary>
        private async Task<OncelikHesaplamaDto> YasliOncelikHesaplamaTemel(Yasli yasli)
        {
            // YasliDetay yoksa temel hesaplama
            int puan = 0;
            var detaylar = new List<string>();

            // Yaş puanı
            int yas = YasliHelper.YasHesapla(yasli.DogumTarihi);
            if (yas >= 85)
            {
                puan += 3;
                detaylar.Add("Yaş >= 85 (+3)");
            }
            else if (yas >= 80)
            {
                puan += 2;
                detaylar.Add("Yaş 80-84 (+2)");
            }
            else if (yas >= 75)
            {
                puan += 1;
                detaylar.Add("Yaş 75-79 (+1)");
            }

            // Hareket durumu
            if (yasli.HareketDurumu == "Tam Bağımlı")
            {
                // This path matches "Tam Bağımlı" and "Kısmi Bağımlı", not the "Bağımlı" and
                // "Destekli" values checked in the detailed scorer, so those values add nothing
                // here.
                puan += 3;
                detaylar.Add("Hareket Durumu: Tam Bağımlı (+3)");
            }
            else if (yasli.HareketDurumu == "Kısmi Bağımlı")
            {
                puan += 2;
                detaylar.Add("Hareket Durumu: Kısmi Bağımlı (+2)");
            }

            // Yaşam durumu
            if (yasli.YasamDurumu == "Yalnız")
            {
                puan += 2;
                detaylar.Add("Yaşam Durumu: Yalnız (+2)");
            }

            // Kategori belirleme
            int kategori = 1;
            string oneri = "";

            // The maximum here is 8, so the thresholds are lower. Age 82 (+2) plus "Yalnız" (+2)
            // gives 4, which is at least 3, so the category is 2.
            if (puan >= 8)
            {
                kategori = 4;
                oneri = "Kritik öncelik: Acil bakım ve takip önerilir.";
            }
            else if (puan >= 5)
            {
                kategori = 3;
                oneri = "Yüksek öncelik: Yakın takip ve düzenli bakım önerilir.";
            }
            else if (puan >= 3)
            {
                kategori = 2;
                oneri = "Normal öncelik: Düzenli kontrol önerilir.";
            }
            else
            {
                kategori = 1;
                oneri = "Düşük öncelik: Standart takip yeterli.";
            }

            var aciklama = new StringBuilder();
            aciklama.AppendLine($"Öncelik Puanı: {puan}");
            aciklama.AppendLine($"Kategori: {GetKategoriAdi(kategori)}");
            aciklama.AppendLine();
            aciklama.AppendLine("Hesaplama Detayları:");
            foreach (var detay in detaylar)
            {
                aciklama.AppendLine($"• {detay}");
            }
            
            // Önerileri aciklama'ya ekle
            aciklama.AppendLine();
            // Unlike the detailed path, the recommendation appears twice: once after the details
            // and again under a separate note header.
            aciklama.AppendLine($"ÖNERİ: {oneri}");
            aciklama.AppendLine();
            aciklama.AppendLine("=== ÖNEMLİ NOT ===");
            aciklama.AppendLine(oneri);

            // Uses the YasliId from the loaded entity; the change flag follows the same rule as
            // the detailed scorer.
            var sonOncelik = await _unitOfWork.YasliOncelik.GetGuncelOncelikByYasliIdAsync(yasli.YasliId);
            bool kategoriDegisti = sonOncelik == null || sonOncelik.OncelikKategorisi != kategori;

            return new OncelikHesaplamaDto
            {
                YasliId = yasli.YasliId,
                HesaplananPuan = puan,
                YeniKategori = kategori,
                KategoriDegisti = kategoriDegisti,
                HesaplamaDetaylari = detaylar,
                HesaplamaTarihi = DateTime.Now,
                Oneri = oneri,
                Aciklama = aciklama.ToString()
            };
        }

        /// <summary>
        /// Both scorers only produce 1 to 4; any other value returns the label "Bilinmeyen".
        /// </summary>
        private string GetKategoriAdi(int kategori)
        {
            return kategori switch
            {
                1 => "Düşük Öncelik",
                2 => "Normal Öncelik",
                3 => "Yüksek Öncelik",
                4 => "Kritik Öncelik",
                _ => "Bilinmeyen"
            };
        }
    }
}
