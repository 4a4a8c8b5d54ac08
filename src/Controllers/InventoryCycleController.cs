/*
 * Handles cycle inventory counts with two endpoints. GET batch calls pr_WMS_GetInventoryCycleBatch
 * with two query values and returns the rows as data. POST sends a JSON body to
 * pr_WMS_SaveInventoryCycle and reports only a flag and a message. The two differ in their
 * defaults. The GET starts from Success and turns to Error only on an exception. The POST starts
 * from Error and turns to Success only when the procedure says so. Both answer with HTTP 200
 * inside the shared envelope.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using System.Data;
using System.Data.SqlClient;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class InventoryCycleController : AbpController
    {
        private readonly ISqlRepository _repository;
        public InventoryCycleController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        [Route("batch")]
        [HttpGet]
        public async Task<IActionResult> Get(string domain, string strDetails1)
        {
            // Success is the default here because a list query has no success flag. Only a thrown
            // exception changes the codes.
            var code = Enums.ResultCode.Success;
            var subCode = Enums.ResultCode.Success;
            string subMsg = "";
            // Stays null when the query throws, so the envelope then carries no data.
            dynamic items = null;
            try
            {
                string proc = @"pr_WMS_GetInventoryCycleBatch";
                // The parameters are built by hand here, unlike the POST path. strDetails1 is
                // bound to @Details and domain to @Domain, both as VarChar.
                var parameters = new SqlParameter[] {
                        new SqlParameter { ParameterName = "@Domain", Value = domain, SqlDbType = SqlDbType.VarChar},
                        new SqlParameter { ParameterName = "@Details", Value = strDetails1, SqlDbType = SqlDbType.VarChar }
                       };
                // Whatever the repository returns is placed unchanged in the envelope's data slot.
                items = await _repository.GetListByProcAsync(proc, parameters);
            }
            catch (System.Exception ex)
            {
                // On failure the message is the exception text, and the data slot stays null.
                subMsg = ex.Message;
                code = Enums.ResultCode.Error;
                subCode = Enums.ResultCode.Error;
            }
            ViewModel.ResultViewModel result = Helpers.ResultHelper.CreateResult(code, items, subCode, subMsg);
            return Ok(result);
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            // The save path rejects only a missing or null body before building parameters.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            { return BadRequest(); }
            // Unlike the GET, the save starts at Error and needs an explicit true flag to succeed.
            var code = Enums.ResultCode.Error;
            var subCode = Enums.ResultCode.Error;
            string subMsg = "";
            try
            {
                string proc = @"pr_WMS_SaveInventoryCycle";
                var sqlParams = Helpers.SqlHelper.CreateSqlParameters(jsonElement);
                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                // The procedure message is returned whether the save worked or not.
                subMsg = resultData.Item2;
                if (resultData.Item1)
                {
                    code = Enums.ResultCode.Success;
                    subCode = Enums.ResultCode.Success;
                }
            }
            catch (System.Exception ex)
            {
                subMsg = ex.Message;
                code = Enums.ResultCode.Error;
                subCode = Enums.ResultCode.Error;
            }

            // The save returns no data, only the codes and message.
            var result = Helpers.ResultHelper.CreateResult(code, null, subCode, subMsg);
            return Ok(result);
        }
    }
}
