/*
 * Offers three read-only GET queries over barcode records through the shared repository. Each
 * action builds typed SQL parameters from query-string values and lists rows from a stored
 * procedure. Get returns the trace list for a domain and barcode. Hist returns transaction history
 * filtered by type, with an optional barcode and record id. SingleBarCode returns a single label's
 * tracking history. Each action wraps the rows in a result view model and answers HTTP 200, even
 * when the query throws.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.Enums;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Helpers;
using Volo.Abp.AspNetCore.Mvc;
using System.Threading.Tasks;
using Procurement.ViewModel;
using System.Data.SqlClient;
using System;

namespace Procurement.Controllers;

[Route("api/wms/[controller]")]
[Produces("application/json")]
public class BarcodeTraceController : AbpController
{
    private readonly ISqlRepository _repository;
    public BarcodeTraceController(ISqlRepository sqlRepository)
    {
        _repository = sqlRepository;
    }

    [HttpGet]
    public async Task<IActionResult> Get(string domain, string barcode)
    {
        // The codes default to success and change only in the catch block. A query that returns no
        // rows is still reported as a success.
        var code = ResultCode.Success;
        var subCode = ResultCode.Success;
        var subMsg = "";
        // This stays null when the query throws, so a failure result carries no data.
        dynamic items = null;

        try
        {
            var parameters = new[]
            {
                new SqlParameter{ ParameterName="@Domain", Value=domain, SqlDbType=System.Data.SqlDbType.VarChar},
                new SqlParameter{ ParameterName="@BarCode", Value=barcode, SqlDbType=System.Data.SqlDbType.VarChar},
            };
            var proc = @"pr_WMS_GetBarcodeTraceList";
            items = await _repository.GetListByProcAsync(proc, parameters);
        }
        catch (Exception ex)
        {
            // The exception text goes back to the caller as the sub-message, not as an HTTP error
            // status.
            subMsg = ex.Message;
            code = ResultCode.CallFailure;
            subCode = ResultCode.CallFailure;
        }
        ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
        return Ok(result);
    }

    /// <summary>
    /// The route is api/wms/BarcodeTrace/hist. If the query string omits barcode or recid, they
    /// fall back to an empty string and 0. Those defaults are still sent to the procedure as real
    /// parameter values.
    /// </summary>
    [Route("hist")]
    [HttpGet]
    public async Task<IActionResult> Hist(string domain, string type, string barcode = "", int recid = 0)
    {
        var code = ResultCode.Success;
        var subCode = ResultCode.Success;
        var subMsg = "";
        dynamic items = null;

        try
        {
            // recid goes out as a BigInt parameter, so the int value is widened. The other three
            // values are sent as VarChar.
            var parameters = new[]
            {
                new SqlParameter{ ParameterName="@Domain", Value=domain, SqlDbType=System.Data.SqlDbType.VarChar},
                new SqlParameter{ ParameterName="@Type", Value=type, SqlDbType=System.Data.SqlDbType.VarChar},
                new SqlParameter{ ParameterName="@BarCode", Value=barcode, SqlDbType=System.Data.SqlDbType.VarChar},
                new SqlParameter{ ParameterName="@RecID", Value=recid, SqlDbType=System.Data.SqlDbType.BigInt},
            };
            var proc = @"pr_WMS_GetBarcodeTransHistList";
            items = await _repository.GetListByProcAsync(proc, parameters);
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

    /// <summary>
    /// The route is api/wms/BarcodeTrace/single. isapp is false when the query string does not
    /// supply it.
    /// </summary>
    [Route("single")]
    [HttpGet]
    public async Task<IActionResult> SingleBarCode(string domain, string barcode,bool isapp=false)
    {
        var code = ResultCode.Success;
        var subCode = ResultCode.Success;
        var subMsg = "";
        dynamic items = null;

        try
        {
            // The isapp bool is placed in a parameter typed as Int. This action calls
            // pr_SFM_SingleLabelBarcodeTrackHist rather than a pr_WMS_ procedure.
            var parameters = new[]
            {
                new SqlParameter{ ParameterName="@Domain", Value=domain, SqlDbType=System.Data.SqlDbType.VarChar},
                new SqlParameter{ ParameterName="@BarCode", Value=barcode, SqlDbType=System.Data.SqlDbType.VarChar},
                new SqlParameter{ ParameterName="@IsApp", Value=isapp, SqlDbType=System.Data.SqlDbType.Int},
            };
            var proc = @"pr_SFM_SingleLabelBarcodeTrackHist";
            items = await _repository.GetListByProcAsync(proc, parameters);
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
