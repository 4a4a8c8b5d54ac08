/*
 * Serves mobile app release artifacts stored under the content root's release folder, one
 * subfolder per app name. The default app name is sfm. The version endpoint reads
 * release/{app}/version.txt. The download endpoint streams release/{app}/app-{app}-release.apk.
 * Both build paths from the caller-supplied app name, so both first check with IsUnderFolder that
 * the resolved path stays inside the release folder.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class FileController : AbpController
    {
        private readonly IWebHostEnvironment _hostEnvironment;
        public FileController(IWebHostEnvironment hostEnvironment)
        {
            _hostEnvironment = hostEnvironment;
        }

        /// <summary>
        /// 获取系统当前版本
        /// </summary>
		[Route("version")]
		[HttpGet]
        public async Task<IActionResult> Get(string app = "sfm")
        {
			var code = Enums.ResultCode.Error;
            var subCode = Enums.ResultCode.Error;
            string subMsg = "";
            var contentRootPath = _hostEnvironment.ContentRootPath;
            var fileName = "version.txt";
			// The app value comes straight from the query string. A value such as "../x" resolves
			// outside release, which the IsUnderFolder check below rejects.
			var filePath = Path.Combine(contentRootPath, "release", app, fileName);
            // This default is returned with Error codes when the file is missing, outside the
            // folder, or unreadable.
            var version = "1.0.0";
			try
			{
                // The separator is appended so that a sibling such as "releaseX" cannot pass the
                // prefix test. "/srv/releaseX/a" does not start with "/srv/release/".
                if (IsUnderFolder(Path.Combine(contentRootPath, "release") + Path.DirectorySeparatorChar, filePath) && System.IO.File.Exists(filePath))
                {
                    version = await System.IO.File.ReadAllTextAsync(filePath);
                    code = Enums.ResultCode.Success;
                    subCode = Enums.ResultCode.Success;
                }
			}
			catch (Exception)
			{
			}

            // The file text is returned as-is, so any trailing newline in version.txt reaches the
            // client.
            var result = Helpers.ResultHelper.CreateResult(code, version, subCode, subMsg);
            return Ok(result);
        }


        [Route("download")]
        [HttpGet]
        public FileResult downloadApk(string app = "sfm")
        {
            var contentRootPath = _hostEnvironment.ContentRootPath;
            var fileName = $"app-{app}-release.apk";
            var filePath = Path.Combine(contentRootPath, "release", app, fileName);
            // A path outside release is reported as not found, with only the file name in the
            // exception.
            if (!IsUnderFolder(Path.Combine(contentRootPath, "release") + Path.DirectorySeparatorChar, filePath))
            {
                throw new FileNotFoundException("File not found.", fileName);
            }
            // A missing file inside the folder makes OpenRead throw. The stream is handed to the
            // file result, which writes it to the response.
            var stream = System.IO.File.OpenRead(filePath);
            var fileExt = Path.GetExtension(fileName);

            // Only .apk is mapped. The file name always ends in .apk, so the lookup below always
            // finds it.
            var provider = new FileExtensionContentTypeProvider(new Dictionary<string, string> { { ".apk", "application/vnd.android.package-archive" } });
            var contentType = provider.Mappings[fileExt];
            return File(stream, contentType, Path.GetFileName(filePath));
        }

        private static bool IsUnderFolder(string baseFolder, string path)
        {
            var fullBase = Path.GetFullPath(baseFolder);
            var fullPath = Path.GetFullPath(path);
            // Ordinal comparison is case-sensitive. Both sides are normalized first, so ".."
            // segments are resolved before comparing.
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }

    }
}
