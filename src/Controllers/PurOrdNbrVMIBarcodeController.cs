/*
 * Accepts a JSON body on POST and hands it to a single stored procedure that, per the class
 * summary, creates VMI purchase orders from barcodes scanned against a DN.
 * SqlHelper.CreateSqlParameters turns the body into SQL parameters, and the repository returns a
 * pair: its flag decides the result codes and its text becomes the message.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using System.Threading.Tasks;
using System.Text.Json;
using Procurement.Helpers;
using Volo.Abp.AspNetCore.Mvc;
using Enums = Procurement.Enums;

namespace Procurement.Controllers
{
    /// <summary>
    /// 供应商VMI按DN扫条码产生采购单
    /// </summary>
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class PurOrdNbrVMIBarcodeController : AbpController
    {
        /// <summary>
        /// Injected repository; it is the only state the controller holds.
        /// </summary>
        private readonly ISqlRepository _repository;

        public PurOrdNbrVMIBarcodeController(ISqlRepository sqlRepository)
        {
            this._repository = sqlRepository;
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            // Only a missing or JSON null body gets a 400. Any other JSON kind, including an empty
            // object, goes on to parameter building, where an error is caught and returned as a
            // Fail result.
            if (jsonElement.ValueKind == JsonValueKind.Undefined
                || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // Starts as Fail, so success is reported only when the procedure's flag is true.
            var code = Enums.ResultCode.Fail;
            var subCode = Enums.ResultCode.Fail;
            var subMsg = "";
            try
            {
                string proc = "pr_WMS_BPM_VMIPurOrdAndPurOrdNbrByBarcode";
                var sqlParams = SqlHelper.CreateSqlParameters(jsonElement);
                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                // The procedure's message is kept whether or not it succeeded, so a false flag
                // still sends back its explanation.
                subMsg = resultData.Item2;
                if (resultData.Item1)
                {
                    code = Enums.ResultCode.Success;
                    subCode = Enums.ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = Enums.ResultCode.Fail;
                subCode = Enums.ResultCode.Fail;
            }

            // The result carries no data, only the codes and the message.
            var result = ResultHelper.CreateResult(code, null, subCode, subMsg);
            return Ok(result);
        }
    }
}
