/*
 * Cancels a purchase order receipt by passing a POSTed JSON body, converted to SQL parameters, to
 * pr_WMS_CancelPurOrdRct. The procedure's flag decides success or failure, and its message becomes
 * the sub-message. The response is HTTP 200 with no data in every case except a missing or null
 * body.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.Enums;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Helpers;
using Volo.Abp.AspNetCore.Mvc;
using System.Threading.Tasks;
using System.Data.SqlClient;
using System.Text.Json;
using Procurement.ViewModel;
using System;

namespace Procurement.Controllers;

[Route("api/wms/[controller]")]
[Produces("application/json")]
public class CancelPurOrdRctController : AbpController
{
    private readonly ISqlRepository _repository;
    public CancelPurOrdRctController(ISqlRepository sqlRepository)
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

        // Failure is the starting state. Only a true flag from the procedure moves both codes to
        // success.
        var code = ResultCode.CallFailure;
        var subCode = ResultCode.CallFailure;
        var subMsg = "";
        try
        {
            string proc = @"pr_WMS_CancelPurOrdRct";
            SqlParameter[] sqlParams = SqlHelper.CreateSqlParameters(jsonElement);
            var resultData = await _repository.GetResultByProcAsync(proc, sqlParams);
            // The message is kept whatever the flag says, so a refused cancellation still tells
            // the caller why.
            subMsg = resultData.Item2;
            if (resultData.Item1)
            {
                code = ResultCode.Success;
                subCode = ResultCode.Success;
            }
        }
        catch (Exception ex)
        {
            // An exception overwrites any procedure message with the exception's own text.
            subMsg = ex.Message;
            code = ResultCode.CallFailure;
            subCode = ResultCode.CallFailure;
        }
        ResultViewModel result = ResultHelper.CreateResult(code, null, subCode, subMsg);
        return Ok(result);
    }
}
