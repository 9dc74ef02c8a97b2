using Microsoft.EntityFrameworkCore;
using BakimHizmetleri.Data.Context;
using BakimHizmetleri.Services;
using BakimHizmetleri.Models.ModelMap;
using AutoMapper;

namespace BakimHizmetleri.Web
{
	public class Program
	{
		public static void Main(string[] args)
		{
			var builder = WebApplication.CreateBuilder(args);

			builder.Services.AddControllers();

			// Connection String
			var connectionstring = builder.Configuration.GetConnectionString("DefaultConnection");
			
			builder.Services.AddDbContext<ApplicationDBContext>(options =>
			 options.UseNpgsql(connectionstring));

			builder.Services.AddSwaggerGen();

			builder.Services.AddTransient<IRepository, EntityFrameworkRepository>();

			builder.Services.AddAutoMapper(typeof(PersonelMapping));
			builder.Services.AddAutoMapper(typeof(RandevuMapping));
			builder.Services.AddAutoMapper(typeof(AsansorMapping));
			builder.Services.AddAutoMapper(typeof(MasrafMapping));

			var app = builder.Build();

			// Temel middleware
			app.UseHttpsRedirection();
			app.MapControllers();

			app.Run();
		}
	}
}
