namespace BakimHizmetleri.WebMVC
{
	public class Program
	{
		public static void Main(string[] args)
		{
			var builder = WebApplication.CreateBuilder(args);

			builder.Services.AddControllersWithViews();

			// Controllers set their own API base address on this client.
			builder.Services.AddHttpClient("Default");

			var app = builder.Build();

			app.UseHttpsRedirection();
			app.UseRouting();
			app.MapControllerRoute(
				name: "default",
				pattern: "{controller=Yasli}/{action=Index}/{id?}");

			app.Run();
		}
	}
}
