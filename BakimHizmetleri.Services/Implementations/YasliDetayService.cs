/*
 * Stores and reads YasliDetay records through the unit of work, and keeps each person's priority
 * in step with them. Create and update first save the detail record, then run the priority
 * calculation from IYasliOncelikService for the person's YasliId and store the result, linked to
 * the detail's ID, as a priority record. That priority step has its own try/catch, so a failure
 * there is only written to the console and the saved detail is still returned. The query and
 * statistics methods pass their work to the repository and map the entities to
 * YasliDetayUpdateDto.
 */
using BakimHizmetleri.Business.Mappings;
using BakimHizmetleri.Data.Repository.IRepository;
using BakimHizmetleri.Models.DTOS.YasliDetayDto;
using BakimHizmetleri.Models.DTOS.YasliOncelikDto;
using BakimHizmetleri.Services.IServices;
using BakimHizmetleri.Services.Interfaces;

namespace BakimHizmetleri.Services.Implementations;

public class YasliDetayService : IYasliDetayService
{
    /// <summary>
    /// Used both for the YasliDetay repository and for SaveAsync, which is the step each write
    /// method calls after changing the repository.
    /// </summary>
    private readonly IUnitOfWork _unitOfWork;
    private readonly IYasliOncelikService _yasliOncelikService;

    public YasliDetayService(IUnitOfWork unitOfWork, IYasliOncelikService yasliOncelikService)
    {
        _unitOfWork = unitOfWork;
        _yasliOncelikService = yasliOncelikService;
    }

    /// <summary>
    /// Returns null when no record has this id, since the null-conditional call skips mapping.
    /// </summary>
    public async Task<YasliDetayUpdateDto?> GetByIdAsync(int id)
    {
        var detay = await _unitOfWork.YasliDetay.GetByIdAsync(id);
        return detay?.ToUpdateDto();
    }

    public async Task<YasliDetayUpdateDto?> GetByYasliIdAsync(int yasliId)
    {
        // When several records share the YasliId, only the first match is returned.
        var detay = await _unitOfWork.YasliDetay.FirstOrDefaultAsync(d => d.YasliId == yasliId);
        return detay?.ToUpdateDto();
    }

    public async Task<YasliDetayUpdateDto> CreateAsync(YasliDetayCreateDto dto)
    {
        var detay = dto.ToModel();
        await _unitOfWork.YasliDetay.AddAsync(detay);
        // The priority record below takes its YasliDetayId from detay.ID, which is read only after
        // this save.
        await _unitOfWork.SaveAsync();

        // An exception from the calculation or from creating the priority is caught and logged, so
        // the detail saved above stays stored and is still returned.
        try
        {
            // Yaşlının öncelik hesaplamasını yap ve güncel öncelik oluştur
            var hesaplama = await _yasliOncelikService.YasliOncelikHesaplama(dto.YasliId);
            
            // Yeni öncelik oluştur
            var oncelikDto = new CreateYasliOncelikDto
            {
                YasliId = dto.YasliId,
                OncelikPuan = hesaplama.HesaplananPuan,
                OncelikKategorisi = hesaplama.YeniKategori,
                DegerlendirmeTarihi = DateTime.Now,
                Aciklama = hesaplama.Aciklama,
                YasliDetayId = detay.ID
            };

            await _yasliOncelikService.CreateAsync(oncelikDto);
        }
        catch (Exception ex)
        {
            // Öncelik hesaplama hatası olsa da detay oluşturmaya devam et 
            Console.WriteLine($"Öncelik hesaplama hatası: {ex.Message}");
        }

        // Returned whether or not the priority step succeeded.
        return detay.ToUpdateDto();
    }

    public async Task<YasliDetayUpdateDto> UpdateAsync(int id, YasliDetayUpdateDto dto)
    {
        try
        {
            Console.WriteLine($"UpdateAsync başladı - ID: {id}");
            
            var detay = await _unitOfWork.YasliDetay.GetByIdAsync(id);
            // A missing record throws here, and the outer catch logs it and rethrows it to the
            // caller.
            if (detay == null)
                throw new InvalidOperationException("Detay kaydı bulunamadı!");

            Console.WriteLine($"Mevcut detay bulundu - ID: {detay.ID}, YasliId: {detay.YasliId}");

            // The priority step below uses dto.YasliId, not detay.YasliId, so it follows the id
            // given in the incoming DTO.
            detay.UpdateFromDto(dto);
            await _unitOfWork.YasliDetay.UpdateAsync(detay);
            await _unitOfWork.SaveAsync();

            try
            {
                // Yaşlının öncelik hesaplamasını yap
                var hesaplama = await _yasliOncelikService.YasliOncelikHesaplama(dto.YasliId);
                
                // Mevcut öncelik var mı kontrol et
                var mevcutOncelik = await _yasliOncelikService.GetGuncelOncelikByYasliIdAsync(dto.YasliId);
                
                // If a current priority exists it is updated in place, otherwise a new one is
                // created, so each call adds at most one priority record.
                if (mevcutOncelik != null)
                {
                    // Mevcut önceliği güncelle
                    var updateDto = new UpdateYasliOncelikDto
                    {
                        OncelikPuan = hesaplama.HesaplananPuan,
                        OncelikKategorisi = hesaplama.YeniKategori,
                        DegerlendirmeTarihi = DateTime.Now,
                        Aciklama = hesaplama.Aciklama,
                        YasliDetayId = detay.ID
                    };
                    
                    await _yasliOncelikService.UpdateAsync(mevcutOncelik.Id, updateDto);
                }
                else
                {
                    // Yeni öncelik oluştur
                    var oncelikDto = new CreateYasliOncelikDto
                    {
                        YasliId = dto.YasliId,
                        OncelikPuan = hesaplama.HesaplananPuan,
                        OncelikKategorisi = hesaplama.YeniKategori,
                        DegerlendirmeTarihi = DateTime.Now,
                        Aciklama = hesaplama.Aciklama,
                        YasliDetayId = detay.ID
                    };

                    await _yasliOncelikService.CreateAsync(oncelikDto);
                }
            }
            catch (Exception ex)
            {
                // Öncelik hesaplama hatası olsa da detay güncellemeye devam et
                Console.WriteLine($"Öncelik hesaplama hatası: {ex.Message}");
            }

            return detay.ToUpdateDto();
        }
        catch (Exception ex)
        {
            // Only errors from the lookup, the mapping or the save reach this block, because the
            // inner catch absorbs priority errors.
            Console.WriteLine($"UpdateAsync hatası: {ex.Message}");
            Console.WriteLine($"Inner Exception: {ex.InnerException?.Message}");
            Console.WriteLine($"Stack Trace: {ex.StackTrace}");
            // A bare throw rethrows the same exception and keeps its original stack trace.
            throw;
        }
    }

    public async Task<bool> DeleteAsync(int id)
    {
        var detay = await _unitOfWork.YasliDetay.GetByIdAsync(id);
        // A missing id gives false instead of an exception.
        if (detay == null) return false;

        try
        {
            await _unitOfWork.YasliDetay.DeleteByIdAsync(id);
            await _unitOfWork.SaveAsync();
            return true;
        }
        catch
        {
            // Any exception from the delete or the save also gives false, so callers cannot tell a
            // failed delete from a missing record.
            return false;
        }
    }

    public async Task<List<YasliDetayUpdateDto>> GetByHastalikAsync(string hastalikTuru)
    {
        var detaylar = await _unitOfWork.YasliDetay.GetByHastalikAsync(hastalikTuru);
        // Each entity is mapped one by one, and an empty repository result gives an empty list.
        return detaylar.Select(d => d.ToUpdateDto()).ToList();
    }

    public async Task<List<YasliDetayUpdateDto>> GetByBeyinFonksiyonDurumuAsync(string beyinFonksiyonDurumu)
    {
        var detaylar = await _unitOfWork.YasliDetay.GetByBeyinFonksiyonDurumuAsync(beyinFonksiyonDurumu);
        return detaylar.Select(d => d.ToUpdateDto()).ToList();
    }

    public async Task<List<YasliDetayUpdateDto>> GetByBeslenmeDurumuAsync(string beslenmeDurumu)
    {
        var detaylar = await _unitOfWork.YasliDetay.GetByBeslenmeDurumuAsync(beslenmeDurumu);
        return detaylar.Select(d => d.ToUpdateDto()).ToList();
    }

    public async Task<List<YasliDetayUpdateDto>> GetByEngellilikDurumuAsync(bool engellilikRaporuVar)
    {
        var detaylar = await _unitOfWork.YasliDetay.GetByEngellilikDurumuAsync(engellilikRaporuVar);
        return detaylar.Select(d => d.ToUpdateDto()).ToList();
    }

    public async Task<List<YasliDetayUpdateDto>> GetByEngellilikOraniAsync(int minOran, int maxOran)
    {
        // Whether minOran and maxOran are inclusive is decided by the repository query.
        var detaylar = await _unitOfWork.YasliDetay.GetByEngellilikOraniAsync(minOran, maxOran);
        return detaylar.Select(d => d.ToUpdateDto()).ToList();
    }

    public async Task<Dictionary<string, int>> GetBeyinFonksiyonIstatistikleriAsync()
    {
        // The repository's dictionary is returned as it is, with no mapping.
        return await _unitOfWork.YasliDetay.GetBeyinFonksiyonIstatistikleriAsync();
    }

    public async Task<Dictionary<string, int>> GetBeslenmeDurumuIstatistikleriAsync()
    {
        return await _unitOfWork.YasliDetay.GetBeslenmeDurumuIstatistikleriAsync();
    }

    public async Task<Dictionary<string, int>> GetHastalikIstatistikleriAsync()
    {
        return await _unitOfWork.YasliDetay.GetHastalikIstatistikleriAsync();
    }

    public async Task<List<YasliDetayUpdateDto>> GetAllAsync()
    {
        var detaylar = await _unitOfWork.YasliDetay.GetAllAsync();
        // Loads every record and maps each one, so the size of the result grows with the table.
        return detaylar.Select(d => d.ToUpdateDto()).ToList();
    }
}
