/*
 * Saves posted JSON through one of two stored procedures: one on the default route and one under
 * the noso route, the variant its comment describes as having no order. Each action rejects a
 * missing or null body with HTTP 400 and converts the JSON into SQL parameters with
 * SqlHelper.CreateSqlParameters. It then calls GetResultByProcAsync, and the returned flag and
 * message decide the result. Unlike the GET controllers, the codes start as BadRequest and become
 * Success only when the repository reports success. The response carries no data.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Data.SqlClient;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Enums;
using Procurement.Helpers;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class SalesOrdRelationTradingController : AbpController
    {
        /// <summary>
        /// Injected repository; both actions use it only through GetResultByProcAsync.
        /// </summary>
        private readonly ISqlRepository _repository;

        public SalesOrdRelationTradingController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 落序列号或栈板
        /// type = "0",落库存时生的
        /// type = "1",落订单SerialNbr表时录入的
        /// 消息：0-成功
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {

            // Undefined is the default JsonElement value and Null is a literal JSON null; either
            // one returns HTTP 400 before any parameters are built.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // Starting at BadRequest means a call that completes but reports failure still yields
            // a failure code.
            ResultCode code = ResultCode.BadRequest;
            ResultCode subCode = ResultCode.BadRequest;
            string subMsg = "";

            try
            {
                string proc = "pr_WMS_SaveSalesOrdRelationTrading";

                SqlParameter[] sqlParams = SqlHelper.CreateSqlParameters(jsonElement);

                // Item1 is the success flag. Item2 is copied into subMsg in both outcomes, so
                // callers see the returned message either way.
                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                subMsg = resultData.Item2; //-成功:0 失败:ex.Message
                if (resultData.Item1)
                {
                    code = ResultCode.Success;
                    subCode = ResultCode.Success;
                }

            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }

            // Data is null because this endpoint only reports the outcome; the reply is HTTP 200
            // even when the codes say BadRequest.
            var result = ResultHelper.CreateResult(code, null, subCode, subMsg);

            return Ok(result);
        }

        /// <summary>
        /// 落序列号或栈板(没有订单)
        /// type = "0",落库存时生的
        /// type = "1",落订单SerialNbr表时录入的
        /// 消息：0-成功
        /// </summary>
        /// <returns></returns>
        [Route("noso")]
        [HttpPost]
        public async Task<IActionResult> NoSo([FromBody] JsonElement jsonElement)
        {

            // Same guard as Post: an undefined or null body gets HTTP 400 without a database call.
            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            ResultCode code = ResultCode.BadRequest;
            ResultCode subCode = ResultCode.BadRequest;
            string subMsg = "";

            try
            {
                // Only the procedure name differs from Post. Parameter building and result
                // handling are identical, so keep the two actions in step when changing either
                // one.
                string proc = "pr_WMS_SaveSalesOrdRelationTradingNoSO";

                SqlParameter[] sqlParams = SqlHelper.CreateSqlParameters(jsonElement);

                var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
                subMsg = resultData.Item2; //-成功:0 失败:ex.Message
                if (resultData.Item1)
                {
                    code = ResultCode.Success;
                    subCode = ResultCode.Success;
                }

            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }

            var result = ResultHelper.CreateResult(code, null, subCode, subMsg);

            return Ok(result);
        }
    }
}
