/*
 * Holds the shared state for every test class in the "app" collection. The constructor first drops
 * the test database, then starts the API, whose startup recreates the schema, and points the site
 * at it. Tests write through Client and read stored rows back through Db().
 */
using System.Net.Http.Json;
using BakimHizmetleri.Data.Repository;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace BakimHizmetleri.Tests
{
    /// <summary>
    /// The API on a database of the tests' own, dropped and made afresh for each run, and the site
    /// whose "Default" client reaches that API in memory.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public const string ConnectionString = "Host=localhost;Database=bakimhizmetleri_test;Username=postgres;Password=postgres";

        public WebApplicationFactory<BakimHizmetleri.Web.Program> Api { get; }
        public WebApplicationFactory<BakimHizmetleri.WebMVC.Program> Site { get; }
        public HttpClient Client { get; }

        public AppFixture()
        {
            // This switch is process-wide. It is set before the first Npgsql use here so DateTime
            // values map the same way as in the API.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
            using (var db = new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>().UseNpgsql(ConnectionString).Options))
                db.Database.EnsureDeleted();

            Api = new WebApplicationFactory<BakimHizmetleri.Web.Program>()
                .WithWebHostBuilder(b => b.UseSetting("ConnectionStrings:DefaultConnection", ConnectionString));
            // CreateClient starts the API host, which runs EnsureCreated on the database dropped
            // just above.
            Client = Api.CreateClient();
            Site = new WebApplicationFactory<BakimHizmetleri.WebMVC.Program>()
                .WithWebHostBuilder(b => b.ConfigureTestServices(s =>
                    s.AddHttpClient("Default").ConfigurePrimaryHttpMessageHandler(() => Api.Server.CreateHandler())));
        }

        public ApplicationDbContext Db() =>
            Api.Services.CreateScope().ServiceProvider.GetRequiredService<ApplicationDbContext>();

        /// <summary>
        /// The counter starts from the current second times 1000 and is advanced atomically. For
        /// example, at second 12 the first YeniTc call returns 10000012001.
        /// </summary>
        private static int _sayac = DateTime.Now.Second * 1000;

        /// <summary>Eleven digits, never the same twice in a run.</summary>
        public static string YeniTc() => (10000000000L + Interlocked.Increment(ref _sayac)).ToString();

        public void Dispose()
        {
            // The site is disposed first because its client handler points at the API server.
            Site.Dispose();
            Api.Dispose();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
