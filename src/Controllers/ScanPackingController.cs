/*
 * Saves a packing scan from a posted JSON body. It turns the body into SQL parameters and runs one
 * save procedure. A missing or null body gets HTTP 400. Otherwise the repository's success flag
 * sets the codes, its message becomes subMsg, and any exception is reported inside an HTTP 200
 * reply with no data.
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
    public class ScanPackingController : AbpController
    {
        private readonly ISqlRepository _repository;

        public ScanPackingController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }


        /// <summary>
        /// 保存装箱
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
        {

            if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
            {
                return BadRequest();
            }

            // Codes default to BadRequest and change only when the repository returns true in
            // Item1.
            ResultCode code = ResultCode.BadRequest;
            ResultCode subCode = ResultCode.BadRequest;
            string subMsg = "";

            try
            {
                string proc = "pr_WMS_SaveScanPacking";

                // The parameters are built from the JSON body alone, so the request must carry
                // every value the save procedure needs.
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
