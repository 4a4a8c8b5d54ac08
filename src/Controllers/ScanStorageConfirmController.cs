/*
 * Exposes three POST endpoints under api/wms/ScanStorageConfirm: confirm, cancel and confirmbox.
 * Each hands its JSON body to a different stored procedure and wraps the outcome in the shared
 * result envelope. All three follow the same path. They reject a missing or null body, turn the
 * JSON into SQL parameters, run the procedure through the injected repository, and then map its
 * success flag and message onto the response codes. Once the body check passes, every outcome is
 * reported inside an HTTP 200 response rather than through the status code.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Helpers;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class ScanStorageConfirmController : AbpController
    {
        /// <summary>
        /// Supplied by dependency injection; all three actions run their procedure through this one
        /// repository.
        /// </summary>
        private readonly ISqlRepository _repository;

        public ScanStorageConfirmController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 扫描上架
        /// </summary>
        /// <param name="jsonElement"></param>
        /// <returns></returns>
        [Route("confirm")]
        [HttpPost]
        public async Task<IActionResult> Confirm([FromBody] JsonElement jsonElement)
        {
            // Only an absent or JSON null body is rejected with 400; an empty object or an array
            // still passes and reaches the procedure.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // Both codes start as ServeError, so only an explicit true flag from the procedure
            // turns them into Success.
            Enums.ResultCode code = Enums.ResultCode.ServeError;
            Enums.ResultCode subCode = Enums.ResultCode.ServeError;
            string subMsg = "";
            try
            {
                string proc = "pr_WMS_SaveProductStorage";

                // The request JSON is converted as it stands; nothing here checks which fields are
                // present.
                var sqlParams = SqlHelper.CreateSqlParameters(jsonElement);

                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);

                // The message is copied whether or not the procedure succeeded. For example, a
                // result of (false, text) gives code ServeError with subMsg set to that text, and
                // (true, text) gives Success with the same text.
                subMsg = resultData.Item2;
                if (resultData.Item1)
                {
                    code = Enums.ResultCode.Success;
                    subCode = Enums.ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                // An exception from building the parameters or from the database call ends here,
                // and its message is sent back to the client in subMsg.
                subMsg = ex.Message;
                code = Enums.ResultCode.ServeError;
                subCode = Enums.ResultCode.ServeError;
            }

            var result = ResultHelper.CreateResult(code, null, subCode, subMsg);

            // This is HTTP 200 for success and failure alike, so the client must read code and
            // subCode to learn the outcome.
            return Ok(result);
        }

        /// <summary>
        /// 扫描上架取消
        /// </summary>
        /// <param name="jsonElement"></param>
        /// <returns></returns>
        [Route("cancel")]
        [HttpPost]
        public async Task<IActionResult> Cancel([FromBody] JsonElement jsonElement)
        {
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            Enums.ResultCode code = Enums.ResultCode.ServeError;
            Enums.ResultCode subCode = Enums.ResultCode.ServeError;
            string subMsg = "";
            try
            {
                // The cancel action differs from Confirm only in the procedure it runs; the body
                // check and result mapping are the same.
                string proc = "pr_WMS_BPM_SaveScanStorageCancel";

                var sqlParams = SqlHelper.CreateSqlParameters(jsonElement);

                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);

                subMsg = resultData.Item2;
                if (resultData.Item1)
                {
                    code = Enums.ResultCode.Success;
                    subCode = Enums.ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = Enums.ResultCode.ServeError;
                subCode = Enums.ResultCode.ServeError;
            }

            var result = ResultHelper.CreateResult(code, null, subCode, subMsg);

            return Ok(result);
        }

        /// <summary>
        /// 大箱生成
        /// </summary>
        /// <param name="jsonElement"></param>
        /// <returns></returns>
        [Route("confirmbox")]
        [HttpPost]
        public async Task<IActionResult> ConfirmBox([FromBody] JsonElement jsonElement)
        {
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            Enums.ResultCode code = Enums.ResultCode.ServeError;
            Enums.ResultCode subCode = Enums.ResultCode.ServeError;
            string subMsg = "";
            try
            {
                // This box-level variant uses the same parameter building and result mapping as
                // the other two actions.
                string proc = "pr_WMS_SaveProductStorageByBox";

                var sqlParams = SqlHelper.CreateSqlParameters(jsonElement);

                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);

                subMsg = resultData.Item2;
                if (resultData.Item1)
                {
                    code = Enums.ResultCode.Success;
                    subCode = Enums.ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = Enums.ResultCode.ServeError;
                subCode = Enums.ResultCode.ServeError;
            }

            var result = ResultHelper.CreateResult(code, null, subCode, subMsg);

            return Ok(result);
        }
    }
}
