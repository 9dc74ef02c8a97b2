/*
 * Assigns active staff to elders by title and plans their visit appointments through one shared
 * ApplicationDbContext. GelecekHaftayaGrupAtamaYapAsync finds next Monday and hands the active
 * elders to HaftalikOtomatikAtamaAsync. That method tries the three titles for each elder through
 * YasliyaPersonelAtaAsync, which picks the least-loaded staff member under daily capacity. For
 * each new assignment it creates appointments at the interval from GetRandevuSikligiGun until the
 * month ends. Each assignment and each appointment is saved on its own, so rows saved before a
 * failure stay in the database. OtomatikAtamaYap works alone: it gives a random active doctor to
 * elders with no active doctor assignment and saves once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using BakimHizmetleri.Data.Repository;
using BakimHizmetleri.Models;
using BakimHizmetleri.Business.Mappings;
using BakimHizmetleri.Models.DTOS.YasliDto;

namespace BakimHizmetleri.Services
{
    /// <summary>
    /// Every query and save goes through the one injected context, so all methods of an instance
    /// share its change tracker.
    /// </summary>
    public class PersonelAtamaService
    {
        private readonly ApplicationDbContext _context;

        public PersonelAtamaService(ApplicationDbContext context)
        {
            _context = context;
        }

        // Otomatik doktor atama
        public async Task OtomatikAtamaYap()
        {
            // Every elder is loaded, active or not, and both lists are read into memory before the
            // loop.
            var yaslilar = _context.Yaslilar.Include(y => y.YasliOncelikler).ToList();
            var personeller = _context.Personeller.Where(p => p.Aktif).ToList();

            foreach (var yasli in yaslilar)
            {
                // The doctor list is filtered again for each elder from the same in-memory staff
                // list.
                var doktorlar = personeller.Where(p => p.Unvan == "Doktor").ToList();
                // An elder who already has an active doctor assignment gets no second one.
                if (doktorlar.Any() && !_context.PersonelYasli.Any(py => py.YasliId == yasli.YasliId && py.Unvan == "Doktor" && py.Aktif))
                {
                    // Ordering by a fresh Guid shuffles the doctors, so First picks one at random.
                    var secilenDoktor = doktorlar.OrderBy(x => Guid.NewGuid()).First();
                    var atama = new PersonelYasli
                    {
                        YasliId = yasli.YasliId,
                        PersonelId = secilenDoktor.PersonelId,
                        Unvan = "Doktor",
                        AtamaTarihi = DateTime.Now,
                        Aktif = true
                    };
                    _context.PersonelYasli.Add(atama);
                }
            }
            // One save stores every assignment added in the loop; nothing is written before this
            // point.
            await _context.SaveChangesAsync();
        }

        // Belirli bir unvan için otomatik personel atama
        public async Task<PersonelYasli?> YasliyaPersonelAtaAsync(Yasli yasli, string unvan, DateTime atamaGunu)
        {
            // Aynı gün aynı unvanda zaten atama varsa tekrar atama yapılmaz
            bool zatenAtanmis = _context.PersonelYasli
                .Any(py => py.YasliId == yasli.YasliId && py.Unvan == unvan && py.AtamaTarihi.Date == atamaGunu.Date && py.Aktif);
            // Callers treat null as "no new assignment" and then plan no appointments for this
            // title.
            if (zatenAtanmis)
                return null;

            // Günlük kapasitesi olan ve belirtilen unvandaki aktif personelleri bul
            var uygunPersoneller = _context.Personeller
                .Where(p => p.Unvan == unvan && p.Aktif)
                .ToList()
                .Where(p => _context.PersonelYasli.Count(py => py.PersonelId == p.PersonelId && py.AtamaTarihi.Date == atamaGunu.Date && py.Aktif) < p.GunlukKapasite)
                .ToList();

            // The list is empty when no active staff have this title or all are full; with
            // GunlukKapasite 3 and three active rows on that date a person is filtered out, and a
            // capacity of 0 always excludes.
            if (!uygunPersoneller.Any())
                return null;

            // En az atanmışı seç, yoksa rasgele
            var secilen = uygunPersoneller
                .OrderBy(p => _context.PersonelYasli.Count(py => py.PersonelId == p.PersonelId && py.AtamaTarihi.Date == atamaGunu.Date && py.Aktif))
                .ThenBy(x => Guid.NewGuid())
                .First();

            // The chosen person has the fewest active assignments that day, with ties broken at
            // random. AtamaTarihi keeps the full atamaGunu value, while the checks above compare
            // only the date part.
            var atama = new PersonelYasli
            {
                YasliId = yasli.YasliId,
                PersonelId = secilen.PersonelId,
                Unvan = unvan,
                AtamaTarihi = atamaGunu,
                Aktif = true
            };
            _context.PersonelYasli.Add(atama);
            // Saving at once lets the next call's capacity count see this row.
            await _context.SaveChangesAsync();

            return atama;
        }

        // Randevu sıklığı otomatik belirlenir
        private int GetRandevuSikligiGun(string unvan, int oncelikKategorisi)
        {
            // Örnek sıklıklar
            if (unvan == "Doktor")
            {
                // Higher categories get shorter intervals; a category outside 1–4 or an unlisted
                // title falls through to 30 days.
                if (oncelikKategorisi == 4) return 7;
                if (oncelikKategorisi == 3) return 7;
                if (oncelikKategorisi == 2) return 14;
                if (oncelikKategorisi == 1) return 30;
            }
            if (unvan == "Hemşire")
            {
                // A nurse for a category 4 elder visits every 3 days.
                if (oncelikKategorisi == 4) return 3;
                if (oncelikKategorisi == 3) return 7;
                if (oncelikKategorisi == 2) return 7;
                if (oncelikKategorisi == 1) return 30;
            }
            if (unvan == "Ev Hizmeti" || unvan == "Temizlik" || unvan == "Temizlik/Ev Hizmetleri")
            {
                if (oncelikKategorisi == 4) return 7;
                if (oncelikKategorisi == 3) return 7;
                if (oncelikKategorisi == 2) return 7;
                if (oncelikKategorisi == 1) return 14;
            }
            // Default: aylık
            return 30;
        }

        // Randevu gerçekten oluşturulur
        private async Task RandevuOlusturAsync(int yasliId, int personelId, DateTime randevuTarihi, string randevuTuru, string? aciklama = null)
        {
            // A blank or whitespace aciklama is replaced by a generated text, and every new
            // appointment starts as "Planlandı".
            var randevu = new Randevu
            {
                YasliId = yasliId,
                PersonelId = personelId,
                RandevuTarihi = randevuTarihi,
                RandevuTuru = randevuTuru,
                Aciklama = string.IsNullOrWhiteSpace(aciklama) ? $"{randevuTuru} için otomatik oluşturuldu" : aciklama,
                Durum = "Planlandı",
                KayitTarihi = DateTime.Now
            };
            _context.Randevular.Add(randevu);
            // Each appointment is saved on its own, so an exception here comes from this single
            // row; it stops being tracked, so that later saves do not retry it.
            try
            {
                await _context.SaveChangesAsync();
            }
            catch
            {
                _context.Entry(randevu).State = EntityState.Detached;
                // Rethrowing lets HaftalikOtomatikAtamaAsync count the failure and go on.
                throw;
            }
        }

        // Gelecek haftanın pazartesisinden itibaren tüm aktif yaşlılara atama
        public async Task GelecekHaftayaGrupAtamaYapAsync()
        {
            var bugun = DateTime.Today;
            // This is the number of days until the next Monday. From a Wednesday (3) it is
            // (1−3+7)%7 = 5, and from a Sunday (0) it is 1.
            int gun = ((int)DayOfWeek.Monday - (int)bugun.DayOfWeek + 7) % 7;
            // On a Monday the result is 0, so 7 is used and the run targets the following Monday,
            // not today.
            var haftaBasi = bugun.AddDays(gun == 0 ? 7 : gun);
            // The priority history is included because HaftalikOtomatikAtamaAsync reads the latest
            // assessment from it.
            var yaslilar = await _context.Yaslilar.Include(y => y.YasliOncelikler).Where(y => y.Aktif).ToListAsync();
            await HaftalikOtomatikAtamaAsync(yaslilar, haftaBasi);
        }

        // Personele aktif olarak atanmış yaşlılar
        public async Task<List<YasliDto>> GetPersonelYaslilariAsync(int personelId)
        {
            // An elder counts once, however many active assignments they have to this person.
            var yaslilar = await _context.Yaslilar
                .Where(y => y.PersonelYasliAtamalari.Any(py => py.PersonelId == personelId && py.Aktif))
                .ToListAsync();
            return yaslilar.Select(y => y.ToDto()).ToList();
        }

        // Haftalık otomatik atama ve randevu
        public async Task HaftalikOtomatikAtamaAsync(IEnumerable<Yasli> yaslilar, DateTime haftaBasi)
        {
            var personeller = _context.Personeller.Where(p => p.Aktif).ToList();
            string[] unvanlar = { "Doktor", "Hemşire", "Ev Hizmeti" };
            // Failed appointments are counted here instead of stopping the run.
            int hataSayisi = 0;
            foreach (var yasli in yaslilar)
            {
                // The newest assessment sets the category. With no assessments, or a null
                // collection, the category is 1 and gives the longest intervals.
                int oncelikKategorisi = yasli.YasliOncelikler?.OrderByDescending(x => x.DegerlendirmeTarihi).FirstOrDefault()?.OncelikKategorisi ?? 1;
                foreach (var unvan in unvanlar)
                {
                    // Titles already assigned that day, or with no free staff, return null and are
                    // skipped.
                    var atama = await YasliyaPersonelAtaAsync(yasli, unvan, haftaBasi);
                    if (atama != null)
                    {
                        // Otomatik randevu tarihi belirle ve sık sık ekle
                        int siklikGun = GetRandevuSikligiGun(unvan, oncelikKategorisi);
                        // An earlier week's run may have planned this month's visits already:
                        // they go on one interval after the last one planned from haftaBasi on.
                        var sonRandevu = await _context.Randevular
                            .Where(r => r.YasliId == yasli.YasliId && r.RandevuTuru == $"{unvan} Ziyareti" && r.RandevuTarihi >= haftaBasi)
                            .MaxAsync(r => (DateTime?)r.RandevuTarihi);
                        // With haftaBasi on June 3, a 7-day interval and a last visit on June 17,
                        // planning starts June 24. With no earlier visit it starts June 3.
                        var ilkRandevuTarihi = sonRandevu?.AddDays(siklikGun) ?? haftaBasi;
                        // Planning stops at the last day of haftaBasi's month, so a week starting
                        // June 30 gets at most that one day.
                        var aySonu = new DateTime(haftaBasi.Year, haftaBasi.Month, DateTime.DaysInMonth(haftaBasi.Year, haftaBasi.Month));

                        var randevuTarihi = ilkRandevuTarihi;
                        // If ilkRandevuTarihi is already past aySonu, no appointment is made; June
                        // 3 with a 7-day interval gives June 3, 10, 17 and 24.
                        while (randevuTarihi <= aySonu)
                        {
                            // A failed appointment is logged and the loop moves on to the next
                            // date; the failures are reported once the run is over.
                            try
                            {
                                await RandevuOlusturAsync(
                                    yasli.YasliId,
                                    atama.PersonelId,
                                    randevuTarihi,
                                    $"{unvan} Ziyareti"
                                );
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Randevu oluşturulamadı! YasliId: {yasli.YasliId}, Unvan: {unvan}, Tarih: {randevuTarihi:yyyy-MM-dd}, Hata: {ex.Message}");
                                hataSayisi++;
                            }
                            randevuTarihi = randevuTarihi.AddDays(siklikGun);
                        }
                    }
                }
            }
            // This is reached only after every elder has been processed, so assignments and
            // appointments saved earlier remain when the exception is thrown.
            if (hataSayisi > 0)
                throw new InvalidOperationException($"{hataSayisi} randevu oluşturulamadı.");
        }
    }
}
