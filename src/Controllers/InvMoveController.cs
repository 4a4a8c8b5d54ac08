/*
 * Offers two inventory move endpoints that share the same flow but call different stored
 * procedures. A plain POST calls pr_WMS_SaveInvMove, and POST to bynbr calls
 * pr_WMS_SaveInvMoveByNbr. Each turns the JSON body into SQL parameters through the helper and
 * runs the procedure through the repository. The returned flag and message are mapped into the
 * shared result envelope. Failures of either kind come back as HTTP 200 with Error codes. Only a
 * missing or null body yields 400.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using System.Data.SqlClient;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class InvMoveController : AbpController
    {
        private readonly ISqlRepository _repository;
        public InvMoveController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            // An absent or null body is refused before any parameters are built.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            { return BadRequest(); }
            // The codes stay Error unless the procedure's flag is true.
            var code = Enums.ResultCode.Error;
            var subCode = Enums.ResultCode.Error;
            string subMsg = "";
            try
            {
                string proc = @"pr_WMS_SaveInvMove";
                var sqlParams = Helpers.SqlHelper.CreateSqlParameters(jsonElement);
                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                // The procedure message is returned to the client on both success and failure.
                subMsg = resultData.Item2;
                if (resultData.Item1)
                {
                    code = Enums.ResultCode.Success;
                    subCode = Enums.ResultCode.Success;
                }
            }
            catch (System.Exception ex)
            {
                // Caught exceptions report their message and force both codes back to Error.
                subMsg = ex.Message;
                code = Enums.ResultCode.Error;
                subCode = Enums.ResultCode.Error;
            }

            var result = Helpers.ResultHelper.CreateResult(code, null, subCode, subMsg);
            return Ok(result);
        }

        /// <summary>
        /// This endpoint is reached at api/wms/InvMove/bynbr. It differs from the plain POST only
        /// in the procedure it runs.
        /// </summary>
        [Route("bynbr")]
        [HttpPost]
        public async Task<IActionResult> InvMoveByNbr([FromBody] JsonElement jsonElement)
        {
            // This method uses the same null-body rule as the plain POST: only a missing or null
            // body is rejected here.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            { return BadRequest(); }
            var code = Enums.ResultCode.Error;
            var subCode = Enums.ResultCode.Error;
            string subMsg = "";
            try
            {
                string proc = @"pr_WMS_SaveInvMoveByNbr";
                var sqlParams = Helpers.SqlHelper.CreateSqlParameters(jsonElement);
                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                // The message is taken before the flag is checked, so a failure reason from the
                // procedure is preserved.
                subMsg = resultData.Item2;
                if (resultData.Item1)
                {
                    code = Enums.ResultCode.Success;
                    subCode = Enums.ResultCode.Success;
                }
            }
            catch (System.Exception ex)
            {
                // The exception text replaces any earlier message.
                subMsg = ex.Message;
                code = Enums.ResultCode.Error;
                subCode = Enums.ResultCode.Error;
            }

            // Neither endpoint returns data, only the outcome codes and message.
            var result = Helpers.ResultHelper.CreateResult(code, null, subCode, subMsg);
            return Ok(result);
        }
    }
}
