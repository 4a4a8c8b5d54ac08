/*
 * Starts the web program in memory against a TdsServer on a loopback port, and offers a one-line
 * request helper. xUnit builds one instance and shares it with every class in the Database
 * collection. The constructor reads Server.Port, so the Server property initializer has to run
 * first; C# runs property initializers before the constructor body. Dispose stops the app before
 * the server it connects to.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using SqlServerStandIn;
using Xunit;

namespace Procurement.Tests
{
    /// <summary>
    /// The program as Program joins it, its database the SQL Server stand-in of stubs/SqlServer.
    /// </summary>
    public sealed class Database : IDisposable
    {
        public Database()
        {
            App = Start(ConnectionTo(Server.Port));
        }

        /// <summary>
        /// Port 0 is handed to TdsServer, and the constructor then reads back Port to name the real
        /// listening port in the connection string.
        /// </summary>
        public TdsServer Server { get; } = new TdsServer(0);

        public WebApplicationFactory<Program> App { get; }

        public static string ConnectionTo(int port) => $"Server=127.0.0.1,{port};Database=WMS;User Id=sa;Password=x;Encrypt=false";

        public static WebApplicationFactory<Program> Start(string connectionString, string contentRoot = null) =>
            new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
            {
                // Overrides the Default connection string in configuration, so each factory can
                // point at its own port.
                builder.UseSetting("ConnectionStrings:Default", connectionString);
                if (contentRoot != null)
                {
                    builder.UseContentRoot(contentRoot);
                }
            });

        /// <summary>
        /// "GET url", "POST url" (with the body <see cref="Body"/>) or "POST url body".
        /// </summary>
        public static async Task<(HttpStatusCode status, JsonElement json)> Send(HttpClient client, string request)
        {
            // Splitting into at most three pieces lets a body hold spaces: "POST /x {\"a\": 1}"
            // gives "POST", "/x" and the whole JSON.
            var parts = request.Split(' ', 3);
            var response = parts[0] == "GET"
                ? await client.GetAsync(parts[1])
                : await client.PostAsync(parts[1], new StringContent(parts.Length > 2 ? parts[2] : Body, Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            // Only text starting with '{' is parsed; an empty or non-object body gives a default
            // JsonElement, and GetProperty on that throws.
            return (response.StatusCode, text.StartsWith('{') ? JsonDocument.Parse(text).RootElement : default);
        }

        public const string Body = "{\"domain\":\"D1\",\"barcode\":\"B1\"}";

        public void Dispose()
        {
            App.Dispose();
            Server.Dispose();
        }
    }

    [CollectionDefinition(nameof(Database))]
    public class DatabaseCollection : ICollectionFixture<Database>
    {
    }
}
