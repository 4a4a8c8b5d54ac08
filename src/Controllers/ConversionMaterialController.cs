/*
 * Accepts a JSON body at POST api/wms/ConversionMaterial and runs pr_WMS_SaveConversionMaterial
 * with parameters built from it. It reports the outcome as a result model. Only a missing or null
 * body gets HTTP 400; procedure failures and exceptions return 200 with BadRequest codes and a
 * message.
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
    /// 物料转箱
    /// </summary>
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class ConversionMaterialController : AbpController
    {
        /// <summary>
        /// Injected repository that runs the save procedure.
        /// </summary>
        private readonly ISqlRepository _repository;
        public ConversionMaterialController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="jsonElement"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            // Only an absent body or a JSON null is rejected here; other JSON reaches the
            // procedure.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }
            // Both codes stay at failure unless the procedure's flag is true.
            ResultCode code = ResultCode.BadRequest;
            ResultCode subCode = ResultCode.BadRequest;
            string subMsg = "";
            try
            {
                var proc = "pr_WMS_SaveConversionMaterial";

                SqlParameter[] sqlParams = SqlHelper.CreateSqlParameters(jsonElement);

                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                // Kept on success and on failure, so the procedure's reason reaches the client.
                subMsg = resultData.Item2;
                if (resultData.Item1 == true)
                {
                    code = ResultCode.Success;
                    subCode = ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                // An exception's message replaces the procedure's, and both codes are set to
                // failure.
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }

            ResultViewModel result = ResultHelper.CreateResult(code, null, subCode, subMsg);

            // HTTP 200 even on failure; the result codes carry the outcome.
            return Ok(result);
        }
    }
}
