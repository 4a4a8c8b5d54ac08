/*
 * Converts a POSTed JSON body into SQL parameters and runs pr_WMS_SaveBreakUpBarcodes. The rows
 * that procedure returns are sent back inside a result view model. This endpoint reads a row list
 * instead of a success flag, so it reports success whenever the call does not throw.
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
public class BreakUpBarcodeController : AbpController
{
    private readonly ISqlRepository _repository;
    public BreakUpBarcodeController(ISqlRepository sqlRepository)
    {
        _repository = sqlRepository;
    }

    [HttpPost]
    public async Task<IActionResult> Post([FromBody] JsonElement jsonElement)
    {
        // Only a missing or JSON null body is rejected. Any other JSON value is passed on for
        // parameter conversion.
        if (jsonElement.ValueKind == JsonValueKind.Undefined || jsonElement.ValueKind == JsonValueKind.Null)
        {
            return BadRequest();
        }

        // Only the catch block sets failure. A rejection that the procedure expresses inside its
        // rows leaves both codes at success.
        var code = ResultCode.Success;
        var subCode = ResultCode.Success;
        var subMsg = "";
        dynamic items = null;
        try
        {
            string proc = @"pr_WMS_SaveBreakUpBarcodes";
            SqlParameter[] sqlParams = SqlHelper.CreateSqlParameters(jsonElement);
            items = await _repository.GetListByProcAsync(proc, sqlParams);
        }
        catch (Exception ex)
        {
            subMsg = ex.Message;
            code = ResultCode.CallFailure;
            subCode = ResultCode.CallFailure;
        }
        ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
        return Ok(result);
    }
}
