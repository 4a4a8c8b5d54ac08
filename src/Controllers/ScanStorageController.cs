/*
 * Exposes one POST endpoint under api/wms/ScanStorage. It runs a stored procedure with parameters
 * built from the JSON body and returns the procedure's rows as the data of the result envelope.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;
using System;
using Procurement.Enums;
using Procurement.Helpers;


namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class ScanStorageController : AbpController
    {
        private readonly ISqlRepository _repository;

        public ScanStorageController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // Unlike the confirm-style actions, the codes start as Success, because a list query
            // returns no status flag and only an exception marks a failure.
            Enums.ResultCode code = Enums.ResultCode.Success;
            Enums.ResultCode subCode = Enums.ResultCode.Success;
            string subMsg = "";
            dynamic items = null;
            try
            {
                string proc = "pr_WMS_SaveScanStorage";

                var sqlParams = SqlHelper.CreateSqlParameters(jsonElement);

                // If this call throws, items stays null and the envelope carries no data alongside
                // the ServeError codes.
                items = await _repository.GetListByProcAsync(proc, sqlParams);
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = Enums.ResultCode.ServeError;
                subCode = Enums.ResultCode.ServeError;
            }

            var result = ResultHelper.CreateResult(code, items, subCode, subMsg);

            return Ok(result);
        }
    }
}
