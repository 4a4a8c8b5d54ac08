/*
 * Accepts a shelving request as a raw JSON body, converts it to SQL parameters with SqlHelper and
 * passes them to a single stored procedure. That procedure's success flag and message decide the
 * reply. A missing or null body is the one case rejected with HTTP 400; every other path returns
 * HTTP 200 with the outcome in the result codes and no data.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Enums;
using Procurement.Helpers;
using Procurement.ViewModel;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class InvUpShelfController : AbpController
    {
        private readonly ISqlRepository _repository;
        public InvUpShelfController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 上架
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }
            // Codes start as failure and switch to Success only when the procedure reports success
            // == true, so any other value, or an exception, leaves SystemError.
            var code = ResultCode.SystemError;
            var subCode = ResultCode.SystemError;
            var subMsg = "";

            try
            {
                var proc = "pr_WMS_BPM_SaveInvUpShelf";
                var sqlParams = SqlHelper.CreateSqlParameters(jsonElement);
                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);

                // The procedure's message is passed on to the caller whether it succeeded or not.
                subMsg = resultData.msg;
                if (resultData.success == true)
                {
                    code = ResultCode.Success;
                    subCode = ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.SystemError;
                subCode = ResultCode.SystemError;
            }


            ResultViewModel result = ResultHelper.CreateResult(code, null, subCode, subMsg);
            return Ok(result);
        }
    }
}
