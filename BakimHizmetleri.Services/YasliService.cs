/*
 * Serves elderly-person records to callers as DTOs built by mapping extensions, reading entities
 * through the unit of work's Yasli repository and calling SaveAsync after each add or update.
 * Creation and updates first check that the TC Kimlik No is not held by another record. Deletion
 * only clears the Aktif flag. Statistics combine repository counts and groupings. The category
 * listing also computes and stores a missing priority record through the priority service before
 * mapping, so a read can trigger writes.
 */
using BakimHizmetleri.Business.Mappings;
using BakimHizmetleri.Data.Repository.IRepository;
using BakimHizmetleri.Models;
using BakimHizmetleri.Models.DTOS.YasliDto;
using BakimHizmetleri.Models.DTOS.YasliOncelikDto;
using BakimHizmetleri.Models.Helpers;
using BakimHizmetleri.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BakimHizmetleri.Services;

public class YasliService : IYasliService
{
    /// <summary>
    /// Used only by GetAllWithKategoriAsync, to compute a score and category for a record that has
    /// no priority entry.
    /// </summary>
    private readonly IYasliOncelikService _yasliOncelikService;
    /// <summary>
    /// Gives access to the repositories used here; every add, update or flag change below is
    /// followed by SaveAsync on this same instance.
    /// </summary>
    private readonly IUnitOfWork _unitOfWork;

    public YasliService(IUnitOfWork unitOfWork, IYasliOncelikService yasliOncelikService)
    {
        _unitOfWork = unitOfWork;
        _yasliOncelikService = yasliOncelikService;
    }

    /// <summary>
    /// Returns null when no record has the id, because the null-conditional call skips the mapping.
    /// </summary>
    public async Task<YasliDto?> GetByIdAsync(int id)
    {
        var yasli = await _unitOfWork.Yasli.GetByIdAsync(id);
        return yasli?.ToDto();
    }

    public async Task<List<YasliListDto>> GetAllWithKategoriAsync()
    {
        var yaslilar = await _unitOfWork.Yasli.GetAllWithDetailsAsync();
        var result = new List<YasliListDto>();

        foreach (var yasli in yaslilar)
        {
            // Eğer öncelik kaydı yoksa otomatik oluştur
            if (yasli.YasliOncelikler == null || !yasli.YasliOncelikler.Any())
            {
                // Read path with a write side effect: a missing priority record is computed and
                // saved here, one SaveAsync per record, so listing can hit the database many
                // times.
                var detay = await _unitOfWork.YasliDetay.FirstOrDefaultAsync(d => d.YasliId == yasli.YasliId);
                // With no detail record, nothing is created and the record is listed without a
                // priority.
                if (detay != null)
                {
                    // The computed result supplies HesaplananPuan and YeniKategori, which become
                    // the new record's score and category. The new record links to both the person
                    // and the detail row found above.
                    var hesaplama = await _yasliOncelikService.YasliOncelikHesaplama(yasli.YasliId);

                    var yeniOncelik = new YasliOncelik
                    {
                        YasliId = yasli.YasliId,
                        YasliDetayId = detay.ID,
                        OncelikPuan = hesaplama.HesaplananPuan,
                        OncelikKategorisi = hesaplama.YeniKategori,
                        DegerlendirmeTarihi = DateTime.Now,
                        KayitTarihi = DateTime.Now
                    };

                    await _unitOfWork.YasliOncelik.AddAsync(yeniOncelik);
                    await _unitOfWork.SaveAsync();

                    // The new record is attached to the loaded entity so the category mapping
                    // below sees it without reloading.
                    yasli.YasliOncelikler = new List<YasliOncelik> { yeniOncelik };
                }
            }

            result.Add(yasli.ToListDtoWithKategori());
        }

        return result;
    }

    public async Task<List<YasliListDto>> GetAllAsync()
    {
        // Unlike GetAllWithKategoriAsync, this reads without the detail graph and never creates
        // priority records.
        var yaslilar = await _unitOfWork.Yasli.GetAllAsync();
        return yaslilar.Select(y => y.ToListDto()).ToList();
    }

    public async Task<List<YasliDto>> GetAllWithDetailsAsync()
    {
        var yaslilar = await _unitOfWork.Yasli.GetAllWithDetailsAsync();
        return yaslilar.Select(y => y.ToDto()).ToList();
    }

    /// <summary>
    /// Returns tracked entities rather than DTOs, for callers that need the full object graph.
    /// </summary>
    public async Task<List<Yasli>> GetAllEntitiesAsync()
    {
        return (await _unitOfWork.Yasli.GetAllWithDetailsAsync()).ToList();
    }

    /// <summary>
    /// Throws InvalidOperationException before anything is added when the number is already taken.
    /// Otherwise the entity is added, saved and mapped after saving.
    /// </summary>
    public async Task<YasliDto> CreateAsync(YasliCreateDto dto)
    {
        // TC Kimlik No kontrolü
        if (await TCKimlikNoKullaniliyorMuAsync(dto.TCKimlikNo))
            throw new InvalidOperationException("Bu TC Kimlik No zaten kullanılıyor!");

        var yeniYasli = dto.ToModel();
        await _unitOfWork.Yasli.AddAsync(yeniYasli);
        await _unitOfWork.SaveAsync();

        return yeniYasli.ToDto();
    }

    public async Task<YasliDto> UpdateAsync(int id, YasliUpdateDto dto)
    {
        // Throws when the id is unknown. After that, the uniqueness check runs only when the
        // number changes, and it passes this id as excludeId. For example, record 5 keeping its
        // own number skips the lookup, while switching to a number held by record 8 throws.
        var yasli = await _unitOfWork.Yasli.GetByIdAsync(id);
        if (yasli == null)
            throw new InvalidOperationException("Yaşlı kaydı bulunamadı!");

        // TC Kimlik No kontrolü (eğer değişmişse)
        if (yasli.TCKimlikNo != dto.TCKimlikNo && await TCKimlikNoKullaniliyorMuAsync(dto.TCKimlikNo, id))
            throw new InvalidOperationException("Bu TC Kimlik No başka bir kayıt tarafından kullanılıyor!");

        yasli.UpdateFromDto(dto);
        await _unitOfWork.Yasli.UpdateAsync(yasli);
        await _unitOfWork.SaveAsync();

        return yasli.ToDto();
    }

    public async Task<bool> DeleteAsync(int id)
    {
        var yasli = await _unitOfWork.Yasli.GetByIdAsync(id);
        // Returns false for an unknown id; the row stays in the table, with only Aktif cleared.
        if (yasli == null) return false;

        // Soft delete
        yasli.Aktif = false;
        await _unitOfWork.Yasli.UpdateAsync(yasli);
        await _unitOfWork.SaveAsync();

        return true;
    }

    /// <summary>
    /// Returns false only when the id is unknown. Otherwise the flag is inverted and saved, and
    /// true is returned whichever way it went.
    /// </summary>
    public async Task<bool> ToggleActiveAsync(int id)
    {
        var yasli = await _unitOfWork.Yasli.GetByIdAsync(id);
        if (yasli == null) return false;

        // Flips the flag both ways, so this also reactivates a record removed by DeleteAsync.
        yasli.Aktif = !yasli.Aktif;
        await _unitOfWork.Yasli.UpdateAsync(yasli);
        await _unitOfWork.SaveAsync();

        return true;
    }

    /// <summary>
    /// Returns null when no record holds the number.
    /// </summary>
    public async Task<YasliDto?> GetByTCKimlikNoAsync(string tcKimlikNo)
    {
        var yasli = await _unitOfWork.Yasli.GetByTCKimlikNoAsync(tcKimlikNo);
        return yasli?.ToDto();
    }

    public async Task<List<YasliDto>> GetByYasamDurumuAsync(string yasamDurumu)
    {
        var yaslilar = await _unitOfWork.Yasli.GetByYasamDurumuAsync(yasamDurumu);
        return yaslilar.Select(y => y.ToDto()).ToList();
    }

    public async Task<List<YasliDto>> GetByHareketDurumuAsync(string hareketDurumu)
    {
        var yaslilar = await _unitOfWork.Yasli.GetByHareketDurumuAsync(hareketDurumu);
        return yaslilar.Select(y => y.ToDto()).ToList();
    }

    public async Task<List<YasliListDto>> GetByYasAraligiAsync(int minYas, int maxYas)
    {
        var yaslilar = await _unitOfWork.Yasli.GetByYasAraligi(minYas, maxYas);
        return yaslilar.Select(y => y.ToListDto()).ToList();
    }

    public async Task<List<YasliListDto>> SearchAsync(string searchTerm)
    {
        var yaslilar = await _unitOfWork.Yasli.SearchAsync(searchTerm);
        return yaslilar.Select(y => y.ToListDto()).ToList();
    }

    public async Task<List<YasliListDto>> GetAktifYaslilarAsync()
    {
        var yaslilar = await _unitOfWork.Yasli.GetAktifYaslilar();
        return yaslilar.Select(y => y.ToListDto()).ToList();
    }

    /// <summary>
    /// gunSayisi goes straight to the repository, which decides how the day window is counted; 30
    /// is used when the caller passes none.
    /// </summary>
    public async Task<List<YasliListDto>> GetYeniKayitlarAsync(int gunSayisi = 30)
    {
        var yaslilar = await _unitOfWork.Yasli.GetYeniKayitlarAsync(gunSayisi);
        return yaslilar.Select(y => y.ToListDto()).ToList();
    }

    /// <summary>
    /// Passes the repository's grouping through unchanged; GetGenelIstatistiklerAsync reuses it for
    /// the overall figures.
    /// </summary>
    public async Task<Dictionary<string, int>> GetYasamDurumuIstatistikleriAsync()
    {
        return await _unitOfWork.Yasli.GetYasamDurumuIstatistikleriAsync();
    }

    public async Task<Dictionary<string, int>> GetHareketDurumuIstatistikleriAsync()
    {
        return await _unitOfWork.Yasli.GetHareketDurumuIstatistikleriAsync();
    }

    /// <summary>
    /// Total and active counts come from two separate reads, and the passive count is their
    /// difference, so 10 records with 7 active give 3 passive. The average age is computed in
    /// memory from each DogumTarihi through YasliHelper. It falls back to 0 for an empty result,
    /// since Average would throw on an empty sequence.
    /// </summary>
    public async Task<YasliIstatistikDto> GetGenelIstatistiklerAsync()
    {
        var yaslilar = await _unitOfWork.Yasli.GetAllAsync();
        var aktifYaslilar = await _unitOfWork.Yasli.GetAktifYaslilar();
        var yasamDurumuStats = await GetYasamDurumuIstatistikleriAsync();
        var hareketDurumuStats = await GetHareketDurumuIstatistikleriAsync();

        return new YasliIstatistikDto
        {
            ToplamYasliSayisi = yaslilar.Count(),
            AktifYasliSayisi = aktifYaslilar.Count(),
            PasifYasliSayisi = yaslilar.Count() - aktifYaslilar.Count(),
            YasamDurumuDagilimi = yasamDurumuStats,
            HareketDurumuDagilimi = hareketDurumuStats,
            OrtalamaYas = yaslilar.Any() ? yaslilar.Average(y => YasliHelper.YasHesapla(y.DogumTarihi)) : 0
        };
    }

    /// <summary>
    /// True only when another record holds the number; excludeId lets a record keep its own number
    /// during updates.
    /// </summary>
    public async Task<bool> TCKimlikNoKullaniliyorMuAsync(string tcKimlikNo, int? excludeId = null)
    {
        // Compares by id only. With excludeId 5, a number held by record 5 gives false and one
        // held by record 8 gives true; with no excludeId, any holder gives true.
        var mevcutYasli = await _unitOfWork.Yasli.GetByTCKimlikNoAsync(tcKimlikNo);

        if (mevcutYasli == null) return false;
        if (excludeId.HasValue && mevcutYasli.YasliId == excludeId.Value) return false;

        return true;
    }

    /// <summary>
    /// Loads every record with details and picks the one with the matching id in memory, yielding
    /// null when none matches.
    /// </summary>
    public async Task<YasliDto> GetByIdWithDetailsAsync(int id)
    {
        var yaslilar = await _unitOfWork.Yasli.GetAllWithDetailsAsync();
        var yasli = yaslilar.FirstOrDefault(y => y.YasliId == id);
        return yasli?.ToDto();
    }
}
