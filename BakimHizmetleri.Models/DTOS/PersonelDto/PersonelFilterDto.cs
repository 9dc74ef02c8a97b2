/*
 * Query-string filter for the staff list; the controller's Search endpoint fills only SearchTerm.
 */
namespace BakimHizmetleri.Models.DTOS.PersonelDto
{
    public class PersonelFilterDto
    {
        public string SearchTerm { get; set; }
        public string Unvan { get; set; }
        public string CalismaBolgesi { get; set; }
        public string Vardiya { get; set; }
        public bool? Aktif { get; set; }
        public int? MinYas { get; set; }
        public int? MaxYas { get; set; }
    }
}
