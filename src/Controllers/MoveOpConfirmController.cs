/*
 * Runs the move-operation confirm procedure for a JSON body posted to api/wms/MoveOpConfirm and
 * reports only whether it succeeded. Unlike the list endpoints, it calls GetResultByProcAsync,
 * whose tuple holds a success flag and a message, and it returns no data rows. A missing or null
 * body gets HTTP 400, and all other outcomes go out as 200 with codes in the body.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Procurement.Enums;
using Procurement.ViewModel;
using Procurement.Helpers;
using Procurement.EntityFrameworkCore.SqlRepositories;
using System.Text.Json;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class MoveOpConfirmController : AbpController
    {

        readonly ISqlRepository _repository;

        public MoveOpConfirmController(ISqlRepository sqlRepository)
        {
            this._repository = sqlRepository;
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody]JsonElement jsonElement)
        {
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // The codes start as BadRequest and become Ok only when the procedure's flag is true,
            // so a false flag without any exception still yields BadRequest in the body.
            var code = ResultCode.BadRequest;
            var subCode = ResultCode.BadRequest;
            var subMsg = "";
            try
            {
                var proc = ResultSql.pr_WMS_SaveMoveOpConfirm;
                var sqlParams = SqlHelper.CreateSqlParameters(jsonElement);
                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                // The message is kept for both outcomes, so subMsg carries the procedure's text on
                // success as well as on failure.
                subMsg = resultData.Item2;
                if (resultData.Item1)
                {
                    code = ResultCode.Ok;
                    subCode = ResultCode.Ok;
                }
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }
            // Data is always null here, and even a failure goes out as HTTP 200 with the codes set
            // to BadRequest.
            ResultViewModel result = ResultHelper.CreateResult(code, null, subCode, subMsg);
            return Ok(result);
        }
    }
}
