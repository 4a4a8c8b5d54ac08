/*
 * Handles one POST endpoint that runs the stored procedure pr_WMS_SavePackageAppend with
 * parameters built from the JSON body and returns the rows it yields inside a ResultViewModel. No
 * success flag comes back from this list call, so success here means only that nothing threw.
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
    /// 外箱标签管理
    /// </summary>
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class PackageAppendController : AbpController
    {
        private readonly ISqlRepository _repository;
        public PackageAppendController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 绑定包材标签
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            // An absent or null body gets a plain 400 with no result envelope.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // Codes start as Success because the list call reports no outcome flag; only a caught
            // exception turns them to BadRequest.
            ResultCode code = ResultCode.Success;
            ResultCode subCode = ResultCode.Success;
            string subMsg = "";
            dynamic items = null;

            try
            {
                string proc = "pr_WMS_SavePackageAppend";
                SqlParameter[] sqlParams = SqlHelper.CreateSqlParameters(jsonElement);
                // If this throws, items stays null, so a failure response carries no data and only
                // the exception message in subMsg.
                items = await _repository.GetListByProcAsync(proc, sqlParams);
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }

            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            // On success subMsg is still the empty string, and the HTTP status is 200 on every
            // path past the body check.
            return Ok(result);

        }
    }
}
