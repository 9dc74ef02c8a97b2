/*
 * Entity Framework Core context for the care data: sets for clients, staff, staff–client links and
 * appointments, plus two relationship rules. YasliDetay and YasliOncelik have no set property here
 * but enter the model through OnModelCreating, so context.Set<T>() in the generic repository can
 * still reach them.
 */
using BakimHizmetleri.Models;
using Microsoft.EntityFrameworkCore;

namespace BakimHizmetleri.Data.Repository
{
    public class ApplicationDbContext : DbContext
    {
        /// <summary>
        /// Provider and connection settings arrive in the options rather than being configured
        /// inside the context.
        /// </summary>
        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options)
        {
        }

        public DbSet<Yasli> Yaslilar { get; set; }
        public DbSet<Personel> Personeller { get; set; }
        public DbSet<PersonelYasli> PersonelYasli { get; set; }
        public DbSet<Randevu> Randevular { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // One detail record per client, keyed by YasliDetay.YasliId.
            modelBuilder.Entity<Yasli>()
                .HasOne(y => y.YasliDetay)
                .WithOne(d => d.Yasli)
                .HasForeignKey<YasliDetay>(d => d.YasliId);

            // An assessment outlives the detail record it was computed from.
            modelBuilder.Entity<YasliOncelik>()
                .HasOne(o => o.YasliDetay)
                .WithMany()
                .HasForeignKey(o => o.YasliDetayId)
                .OnDelete(DeleteBehavior.SetNull);
        }
    }
}
