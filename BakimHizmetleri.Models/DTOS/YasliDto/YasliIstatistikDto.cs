/*
 * Summary figures over elderly records: the total, the active and passive counts, the mean age,
 * and counts per living-status and mobility-status value.
 */
using System.Collections.Generic;

namespace BakimHizmetleri.Models.DTOS.YasliDto
{
    public class YasliIstatistikDto
    {
        /// <summary>
        /// Keyed by the status text itself and initialised empty, so counts can be added without a
        /// null check.
        /// </summary>
        public Dictionary<string, int> YasamDurumuDagilimi { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> HareketDurumuDagilimi { get; set; } = new Dictionary<string, int>();
        public int ToplamYasliSayisi { get; set; }
        public int AktifYasliSayisi { get; set; }
        public int PasifYasliSayisi { get; set; }
        public double OrtalamaYas { get; set; }
    }
}
