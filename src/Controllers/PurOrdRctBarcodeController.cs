/*
 * Offers three POST actions. Each takes a JSON body, turns it into SQL parameters with
 * SqlHelper.CreateSqlParameters and runs a fixed stored procedure: one receives DN barcodes into
 * purchase receipts, one reconfirms a received quantity, and one lists supplier barcodes. Post and
 * ReconfirmQty read a success flag and a message from GetResultByProcAsync, starting from Fail.
 * SuppBarCode starts from Success and returns the rows from GetListByProcAsync. All three reject a
 * missing or null body with 400 and otherwise return 200, with any failure carried in the result
 * codes and message.
 */
using System;
using System.Data.SqlClient;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using System.Threading.Tasks;
using Procurement.Helpers;
using Procurement.ViewModel;
using Volo.Abp.AspNetCore.Mvc;
using Enums = Procurement.Enums;

namespace Procurement.Controllers
{
    /// <summary>
    /// 采购按DN入库扫条码产生采购入库单
    /// </summary>
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class PurOrdRctBarcodeController : AbpController
    {
        /// <summary>
        /// Injected repository shared by all three actions.
        /// </summary>
        private readonly ISqlRepository _repository;

        public PurOrdRctBarcodeController(ISqlRepository sqlRepository)
        {
            this._repository = sqlRepository;
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {
            // A missing or null body is the only case answered with 400. From parameter building
            // onward, any exception is caught and returned as a Fail result with status 200.
            if (jsonElement.ValueKind == JsonValueKind.Undefined
                || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // Stays Fail unless the procedure's flag comes back true.
            var code = Enums.ResultCode.Fail;
            var subCode = Enums.ResultCode.Fail;
            var subMsg = "";
            try
            {
                string proc = "pr_WMS_BPM_RctPurOrdAndPurOrdByBarcode";
                var sqlParams = SqlHelper.CreateSqlParameters(jsonElement);
                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                // The procedure's message is returned in both the success case and the failure
                // case.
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

            // No data is attached; the caller learns the outcome only from the codes and the
            // message.
            var result = ResultHelper.CreateResult(code, null, subCode, subMsg);
            return Ok(result);
        }

        /// <summary>
        /// 零收再确认
        /// </summary>
        /// <param name="jsonElement">JSON参数</param>
        /// <returns>结果</returns>
        [Route("reconfirmqty")]
        [HttpPost]
        public async Task<IActionResult> ReconfirmQty([FromBody] JsonElement jsonElement)
        {
            if (jsonElement.ValueKind == JsonValueKind.Undefined
                || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            var code = Enums.ResultCode.Fail;
            var subCode = Enums.ResultCode.Fail;
            var subMsg = "";
            try
            {
                // The flow is the same as Post; only the procedure name differs.
                string proc = "pr_WMS_SavePurOrdRctByReconfirmQty";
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
                subMsg = ex.Message;
                code = Enums.ResultCode.Fail;
                subCode = Enums.ResultCode.Fail;
            }

            var result = ResultHelper.CreateResult(code, null, subCode, subMsg);
            return Ok(result);
        }

        /// <summary>
        /// 供应商生成条码列表
        /// </summary>
        /// <param name="jsonElement">供应商代码</param> 
        /// <returns>结果</returns>
        [Route("suppbarcode")]
        [HttpPost]
        public async Task<IActionResult> SuppBarCode([FromBody] JsonElement jsonElement)
        {
            if (jsonElement.ValueKind == JsonValueKind.Undefined
                || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // This is a read action, so it starts as Success like the GET lookups, and only an
            // exception marks it as failed.
            var code = Enums.ResultCode.Success;
            var subCode = Enums.ResultCode.Success;
            var subMsg = "";
            dynamic items = null;
            try
            {
                string proc = "pr_WMS_CreateBarCodeSuppCode";
                var sqlParams = SqlHelper.CreateSqlParameters(jsonElement);
                // The procedure's rows become the result's data. They stay null if building the
                // parameters or the call throws.
                items = await _repository.GetListByProcAsync(proc, sqlParams);
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = Enums.ResultCode.Fail;
                subCode = Enums.ResultCode.Fail;
            }

            // Unlike the other two actions in this controller, this result carries data.
            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            return Ok(result);
        }
    }
}
