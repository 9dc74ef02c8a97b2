/*
 * Empty internal class with no members, visible only inside this assembly.
 */
namespace BakimHizmetleri.Models.DTOS.YasliDto
{
    internal class YasliRiskDurumuDto
    {
    }
}
