namespace BakimHizmetleri.Models.DTOS.YasliDto
{
    /// <summary>
    /// Same members and rules as YasliCreateDto.
    /// </summary>
    public class YasliUpdateDto : YasliCreateDto
    {
    }
}
