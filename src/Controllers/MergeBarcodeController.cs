/*
 * Accepts an arbitrary JSON body on api/wms/MergeBarcode, turns it into SQL parameters through
 * SqlHelper, and runs the merge-barcode save procedure. Whatever list the procedure yields is
 * returned inside a ResultViewModel. Only an absent body or a JSON null produces HTTP 400, and
 * every other outcome is a 200 with the status carried in the result codes.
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
    public class MergeBarcodeController : AbpController
    {
        
        readonly ISqlRepository _repository;

        public MergeBarcodeController(ISqlRepository sqlRepository)
        {
            this._repository = sqlRepository;
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody]JsonElement jsonElement)
        {
            // Undefined covers a body that bound to nothing and Null covers a literal null, and
            // both stop here before SqlHelper sees them.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            var code = ResultCode.Ok;
            var subCode = ResultCode.Ok;
            var subMsg = "";
            dynamic items = null;
            try
            {
                var proc = ResultSql.pr_WMS_SaveMergeBarcode;
                var sqlParams = SqlHelper.CreateSqlParameters(jsonElement);
                items = await _repository.GetListByProcAsync(proc, sqlParams);
            }
            catch (Exception ex)
            {
                // The exception text is passed to the client in subMsg while items stays null.
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }
            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            return Ok(result);
        }
    }
}
