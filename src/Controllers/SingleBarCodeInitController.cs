/*
 * Exposes one POST endpoint under api/wms/SingleBarCodeInit. It converts the JSON body to SQL
 * parameters, runs a stored procedure with them, and reports the procedure's flag and message in
 * the result envelope with no data.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Helpers;
using System;
using Volo.Abp.AspNetCore.Mvc;
using System.Text.Json;
using System.Threading.Tasks;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class SingleBarCodeInitController : AbpController
    {
        private readonly ISqlRepository _repository;

        public SingleBarCodeInitController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            // Only a missing or JSON null body gets 400; any other JSON value reaches the
            // procedure.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // The default is ServeError, so a false flag leaves it unchanged while the procedure's
            // message is still returned.
            Enums.ResultCode code = Enums.ResultCode.ServeError;
            Enums.ResultCode subCode = Enums.ResultCode.ServeError;
            string subMsg = "";
            try
            {
                string proc = "pr_WMS_SaveSingleBarCodeInit";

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
                // The exception text becomes the message, and the response is still HTTP 200 with
                // ServeError codes.
                subMsg = ex.Message;
                code = Enums.ResultCode.ServeError;
                subCode = Enums.ResultCode.ServeError;
            }

            var result = ResultHelper.CreateResult(code, null, subCode, subMsg);

            return Ok(result);
        }
    }
}
