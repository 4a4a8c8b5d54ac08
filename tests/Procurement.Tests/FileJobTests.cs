/*
 * Exercises the version and download jobs against a temporary content root. xUnit builds a new
 * instance for each test, so every test gets its own folder, and Dispose deletes it. The
 * constructor writes release/sfm with a version and an apk. It also puts an x folder beside
 * release with a decoy version and a decoy apk, so a path built from ../x would reach files that
 * exist. The connection string names port 0, and no test here checks database calls.
 */
using System.Net;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Procurement.Tests
{
    /// <summary>
    /// The file jobs, the content root a temporary folder with release/sfm/ and, beside release/, x/.
    /// </summary>
    public sealed class FileJobTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory().FullName;
        private readonly WebApplicationFactory<Program> _app;

        public FileJobTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "release", "sfm"));
            File.WriteAllText(Path.Combine(_root, "release", "sfm", "version.txt"), "2.1.0");
            File.WriteAllBytes(Path.Combine(_root, "release", "sfm", "app-sfm-release.apk"), new byte[] { 1, 2, 3 });
            // Following the sfm layout, app ../x names release/../x/version.txt and
            // release/../x/app-../x-release.apk, the two decoy files written here, hence the odd
            // folder name app-...
            Directory.CreateDirectory(Path.Combine(_root, "x", "app-.."));
            File.WriteAllText(Path.Combine(_root, "x", "version.txt"), "9.9.9");
            File.WriteAllText(Path.Combine(_root, "x", "app-..", "x-release.apk"), "outside");
            // _root becomes the content root, so release/ is looked up inside this temporary
            // folder.
            _app = Database.Start(Database.ConnectionTo(0), _root);
        }

        [Fact]
        public async Task Version_answers_the_release_version_with_code_200_or_1_0_0_with_code_500()
        {
            var client = _app.CreateClient();

            // Only the envelope is checked here, not the HTTP status.
            var (_, found) = await Database.Send(client, "GET /api/File/version?app=sfm");
            Assert.Equal(200, found.GetProperty("code").GetInt32());
            Assert.Equal(200, found.GetProperty("subCode").GetInt32());
            Assert.Equal("2.1.0", found.GetProperty("data").GetString());
            var (_, missing) = await Database.Send(client, "GET /api/File/version?app=none");
            Assert.Equal(500, missing.GetProperty("code").GetInt32());
            // A missing app still answers data, falling back to 1.0.0 with code 500.
            Assert.Equal("1.0.0", missing.GetProperty("data").GetString());
        }

        [Fact]
        public async Task Download_answers_the_release_apk()
        {
            var response = await _app.CreateClient().GetAsync("/api/File/download?app=sfm");

            Assert.Equal("application/vnd.android.package-archive", response.Content.Headers.ContentType.MediaType);
            Assert.Equal(new byte[] { 1, 2, 3 }, await response.Content.ReadAsByteArrayAsync());
        }

        [Fact]
        public async Task An_app_outside_release_is_refused()
        {
            var client = _app.CreateClient();

            // The decoy version.txt holds 9.9.9, so answering 1.0.0 shows the path outside release
            // was not read. The download likewise answers HTTP 500, not the decoy apk's bytes.
            var (_, version) = await Database.Send(client, "GET /api/File/version?app=../x");
            Assert.Equal("1.0.0", version.GetProperty("data").GetString());
            Assert.Equal(HttpStatusCode.InternalServerError, (await client.GetAsync("/api/File/download?app=../x")).StatusCode);
        }

        public void Dispose()
        {
            _app.Dispose();
            // The recursive delete removes the whole tree, including the app-.. folder.
            Directory.Delete(_root, true);
        }
    }
}
