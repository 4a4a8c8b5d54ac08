/*
 * Handles one POST endpoint that sends the JSON body, converted to SQL parameters, to the stored
 * procedure pr_WMS_SavePlanInBound via the injected ISqlRepository. A true flag from the procedure
 * yields Success codes; a false flag or a thrown error yields BadRequest, with the message carried
 * in the ResultViewModel.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Enums;
using Procurement.Helpers;
using Procurement.ViewModel;
using System;
using System.Data.SqlClient;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    /// <summary>
    /// 生产入库管理
    /// </summary>
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class PlanInBoundH5Controller : AbpController
    {
        private readonly ISqlRepository _repository;
        public PlanInBoundH5Controller(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 生产入库
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            // A missing or null body is rejected with a plain 400 before any database call.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // Both codes begin as BadRequest, so a false flag from the procedure leaves the
            // response marked as failed.
            ResultCode code = ResultCode.BadRequest;
            ResultCode subCode = ResultCode.BadRequest;
            string subMsg = "";

            try
            {
                string proc = "pr_WMS_SavePlanInBound";
                SqlParameter[] sqlParams = SqlHelper.CreateSqlParameters(jsonElement);
                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                // The procedure's message is taken unconditionally and becomes subMsg for either
                // outcome.
                subMsg = resultData.Item2;
                if (resultData.Item1)
                {
                    code = ResultCode.Success;
                    subCode = ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception during parameter building or execution is reported as BadRequest
                // with its message.
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }

            ResultViewModel result = ResultHelper.CreateResult(code, null, subCode, subMsg);
            // HTTP 200 is returned on every path past the body check; the outcome lives in code
            // and subCode.
            return Ok(result);

        }
    }
}
