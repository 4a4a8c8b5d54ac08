/*
 * Offers save and cancel for receiving-transfer operations as two POST endpoints:
 * api/wms/CommissionRctOp and api/wms/CommissionRctOp/cancel. Each action checks that a body
 * exists, converts the JSON into SQL parameters, calls its own stored procedure through the shared
 * repository, and builds a result model from the boolean flag and message that the procedure
 * returns. The HTTP status is 400 only for a missing or null body; all later outcomes, including
 * procedure failures and exceptions, come back as 200 with the codes set in the result.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;

using System.Data.SqlClient;
using System.Text.Json;
using Procurement.Enums;
using Procurement.Helpers;
using Procurement.ViewModel;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    /// <summary>
    /// 收货调动作业保存/取消
    /// </summary>
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class CommissionRctOpController : AbpController
    {
        /// <summary>
        /// Repository supplied by dependency injection; it is the only state the two actions share.
        /// </summary>
        private readonly ISqlRepository _repository;
        public CommissionRctOpController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="jsonElement"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            // Guards only against an absent or null body; malformed content for the procedure is
            // left to the parameter mapping and the procedure to reject.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }
            // Failure is the default: only the procedure's success flag sets Success.
            ResultCode code = ResultCode.BadRequest;
            ResultCode subCode = ResultCode.BadRequest;
            string subMsg = "";
            try
            {
                var proc = "pr_WMS_SaveCommissionRctOp";

                SqlParameter[] sqlParams = SqlHelper.CreateSqlParameters(jsonElement);

                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                // Assigned before the success check, so failure messages from the procedure are
                // also passed back.
                subMsg = resultData.Item2;
                if (resultData.Item1 == true)
                {
                    code = ResultCode.Success;
                    subCode = ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parameter building or the procedure call end up here, and their
                // message becomes the response message.
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }

            ResultViewModel result = ResultHelper.CreateResult(code, null, subCode, subMsg);

            return Ok(result);
        }

        /// <summary>
        /// 取消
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
            ResultCode code = ResultCode.BadRequest;
            ResultCode subCode = ResultCode.BadRequest;
            string subMsg = "";
            try
            {
                // Cancel differs from Post only in the procedure it calls; parameter mapping and
                // result handling are the same.
                var proc = "pr_WMS_SaveCommissionRctOpCancel";

                SqlParameter[] sqlParams = SqlHelper.CreateSqlParameters(jsonElement);

                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                subMsg = resultData.Item2;
                if (resultData.Item1 == true)
                {
                    code = ResultCode.Success;
                    subCode = ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }

            ResultViewModel result = ResultHelper.CreateResult(code, null, subCode, subMsg);

            // The response is always 200 here; the result codes tell success from failure.
            return Ok(result);
        }
    }
}
