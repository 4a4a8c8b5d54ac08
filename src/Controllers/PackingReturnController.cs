/*
 * Handles one POST endpoint that runs the stored procedure pr_WMS_SavePackingReturn with
 * parameters built by SqlHelper from the JSON body. The success flag and message returned through
 * ISqlRepository decide the codes and text of the ResultViewModel, and exceptions are caught and
 * reported in that same shape.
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
    /// 包装退料
    /// </summary>
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class PackingReturnController : AbpController
    {
        /// <summary>
        /// Injected repository used for the single stored procedure call below.
        /// </summary>
        private readonly ISqlRepository _repository;
        public PackingReturnController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 包装退料
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            // Without a body there is nothing to build parameters from, so the request is refused
            // with a bare 400 before any database work.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // Codes default to BadRequest and are raised to Success only when the procedure
            // returns true.
            ResultCode code = ResultCode.BadRequest;
            ResultCode subCode = ResultCode.BadRequest;
            string subMsg = "";

            try
            {
                string proc = "pr_WMS_SavePackingReturn";
                SqlParameter[] sqlParams = SqlHelper.CreateSqlParameters(jsonElement);
                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                // Item2 is copied before the flag is checked, so it is returned on both success
                // and failure.
                subMsg = resultData.Item2;
                if (resultData.Item1)
                {
                    code = ResultCode.Success;
                    subCode = ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                // A thrown exception replaces any procedure message with the exception text.
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }

            ResultViewModel result = ResultHelper.CreateResult(code, null, subCode, subMsg);
            // The data slot is null because this call yields only a flag and a message.
            return Ok(result);

        }
    }
}
