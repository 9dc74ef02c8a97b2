/*
 * Request bodies for staff login, password change, reset request, reset confirmation with a token,
 * and first login with the temporary password. PersonelController binds each one from JSON and
 * passes it on to IPersonelService, except the reset request, where only Email is passed.
 */
namespace BakimHizmetleri.Models.DTOS.PersonelDto
{
    public class PersonelLoginDto
    {
        public string Email { get; set; }
        public string Sifre { get; set; }
    }

    public class PersonelSifreGuncelleDto
    {
        public int PersonelId { get; set; }
        public string EskiSifre { get; set; }
        public string YeniSifre { get; set; }
    }

    public class PersonelSifreSifirlaDto
    {
        public string Email { get; set; }
    }

    public class PersonelSifreSifirlaOnayDto
    {
        public string Token { get; set; }
        public string YeniSifre { get; set; }
    }

    public class PersonelFirstLoginDto
    {
        public string Email { get; set; }
        public string GeciciSifre { get; set; }
        public string YeniSifre { get; set; }
    }
}
