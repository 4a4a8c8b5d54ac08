/*
 * Lists records for a domain one page at a time, optionally narrowed by location and shelf. It
 * binds the query string to typed SQL parameters and runs a single stored procedure through the
 * injected repository. The reply is always HTTP 200; an exception turns the codes to SystemError,
 * puts its message in subMsg and leaves the data null.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Enums;
using Procurement.Helpers;
using Procurement.ViewModel;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    /// <summary>
    /// Routed at api/wms/LableQuery, with the controller segment taken from the class name.
    /// </summary>
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class LableQueryController : AbpController
    {
        private readonly ISqlRepository _repository;
        public LableQueryController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }
        /// <summary>
        /// 获取列表
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Get(string domain, string location = "", string shelf = "", int page = 1)
        {
            var code = ResultCode.Success;
            var subCode = ResultCode.Success;
            var subMsg = "";
            object items = null;

            try
            {
                // Omitted location and shelf are bound as empty strings rather than nulls, and
                // page defaults to 1, so those three parameters always carry a value.
                var parameters = new SqlParameter[]
                {
                    new SqlParameter(){ ParameterName="@Domain", Value = domain, SqlDbType = SqlDbType.VarChar},
                    new SqlParameter(){ ParameterName="@Location", Value = location, SqlDbType = SqlDbType.VarChar},
                    new SqlParameter(){ ParameterName="@Shelf", Value = shelf, SqlDbType = SqlDbType.VarChar},
                    new SqlParameter(){ ParameterName="@Page", Value = page, SqlDbType = SqlDbType.Int}
                };
                items = await _repository.GetListByProcAsync("pr_WMS_GetLableQueryWIPList", parameters);
            }
            catch (Exception ex)
            {

                subMsg = ex.Message;
                code = ResultCode.SystemError;
                subCode = ResultCode.SystemError;
            }
            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            return Ok(result);
        }
    }
}
