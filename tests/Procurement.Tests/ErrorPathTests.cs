/*
 * Checks how jobs answer malformed bodies and an unreachable database, and how posted JSON values
 * become procedure parameters. The fixture is shared with the collection, so the test reading
 * Server.Calls clears it first. The unreachable-database cases build their own app on a closed
 * port instead of using the fixture's app.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Procurement.Tests
{
    [Collection(nameof(Database))]
    public class ErrorPathTests
    {
        private readonly Database _database;

        public ErrorPathTests(Database database)
        {
            _database = database;
        }

        [Fact]
        public async Task Json_body_job_refuses_a_body_that_is_not_an_object()
        {
            var client = _database.App.CreateClient();

            // No body and a JSON null both give HTTP 400. An array passes binding but fails inside
            // the job, because CreateSqlParameters calls EnumerateObject, which throws for an
            // array; that failure is answered with HTTP 200 and code and subCode 500.
            Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("/api/wms/InvMove", null)).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await Database.Send(client, "POST /api/wms/InvMove null")).status);
            var (status, json) = await Database.Send(client, "POST /api/wms/InvMove [1]");
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(500, json.GetProperty("code").GetInt32());
            Assert.Equal(500, json.GetProperty("subCode").GetInt32());
        }

        [Theory]
        [InlineData("GET /api/wms/InvSearch?domain=D1", 500)]
        [InlineData("GET /api/PurOrdMaster/purordselectlist?domain=D1", 400)]
        [InlineData("POST /api/wms/InvMove", 500)]
        public async Task Job_answers_its_failure_code_when_the_database_is_unreachable(string request, int code)
        {
            // Port 0 lets the OS pick a free port, and stopping the listener leaves that port
            // closed, so the connection is refused. Connect Timeout=2 bounds the wait to two
            // seconds.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            using var app = Database.Start(Database.ConnectionTo(port) + ";Connect Timeout=2");

            var (status, json) = await Database.Send(app.CreateClient(), request);

            Assert.Equal(HttpStatusCode.OK, status);
            // The code depends on the job: the purchase order list answers 400 where the other two
            // answer 500, and subCode matches code.
            Assert.Equal(code, json.GetProperty("code").GetInt32());
            Assert.Equal(code, json.GetProperty("subCode").GetInt32());
            // subMsg carries the connection error's message text.
            Assert.Contains("error occurred while establishing a connection to SQL Server", json.GetProperty("subMsg").GetString());
        }

        [Fact]
        public async Task Posted_null_reaches_the_procedure_as_NULL_and_other_values_as_their_json_text()
        {
            // Earlier tests in the collection leave their calls here, so Assert.Single would fail
            // without this.
            _database.Server.Calls.Clear();

            await Database.Send(_database.App.CreateClient(), "POST /api/wms/InvMove {\"a\":null,\"n\":12.5,\"t\":true,\"l\":[1,[\"x\"]]}");

            // Traced through CreateSqlParameters: null becomes DBNull and reads back as null,
            // while 12.5, true and the nested array keep their raw JSON text exactly as posted.
            var expected = new Dictionary<string, string> { ["@a"] = null, ["@n"] = "12.5", ["@t"] = "true", ["@l"] = "[1,[\"x\"]]" };
            Assert.Equal(expected, Assert.Single(_database.Server.Calls).Parameters.ToDictionary());
        }
    }
}
