/*
 * Builds and runs the HTTP API host. It wires JSON controllers, a PostgreSQL ApplicationDbContext
 * built from the DefaultConnection string, a unit of work and the domain services that controllers
 * receive by injection. Before serving requests it creates the schema from the model when the
 * database is missing, so a fresh database works without migrations.
 */
using Microsoft.EntityFrameworkCore;
using BakimHizmetleri.Data.Repository;
using BakimHizmetleri.Data.Repository.IRepository;
using BakimHizmetleri.Services;
using BakimHizmetleri.Services.Implementations;
using BakimHizmetleri.Services.Interfaces;
using BakimHizmetleri.Services.IServices;
using System.Text.Json.Serialization;

namespace BakimHizmetleri.Web
{
	public class Program
	{
		public static void Main(string[] args)
		{
			// Entities carry local DateTime.Now values: store them as timestamp without time zone.
			AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

			var builder = WebApplication.CreateBuilder(args);

			// IgnoreCycles writes a reference that loops back to an object already being
			// serialized as null. This lets entities with two-way navigation properties be
			// returned without the serializer throwing.
			builder.Services.AddControllers()
				.AddJsonOptions(o => o.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles);

			// Connection String
			var connectionstring = builder.Configuration.GetConnectionString("DefaultConnection");
			
			builder.Services.AddDbContext<ApplicationDbContext>(options =>
			 options.UseNpgsql(connectionstring));

			builder.Services.AddSwaggerGen();

			builder.Services.AddTransient<IUnitOfWork, UnitOfWork>();
			builder.Services.AddScoped<IPersonelService, PersonelService>();
			builder.Services.AddScoped<IYasliService, YasliService>();
			builder.Services.AddScoped<IYasliDetayService, YasliDetayService>();
			builder.Services.AddScoped<IYasliOncelikService, YasliOncelikService>();
			builder.Services.AddScoped<IRandevuService, RandevuService>();
			builder.Services.AddScoped<PersonelAtamaService>();

			var app = builder.Build();

			// Schema from the model
			using (var scope = app.Services.CreateScope())
			{
				// EnsureCreated only creates a missing database. An existing one is left as it is,
				// even if the model has changed.
				scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Database.EnsureCreated();
			}

			// Temel middleware
			app.UseHttpsRedirection();
			app.MapControllers();

			app.Run();
		}
	}
}
