/*
 * Handles a JSON POST to api/wms/Login by passing the posted domain, user number, password and app
 * to the user-info stored procedure through the shared SQL repository. Whatever rows come back are
 * wrapped in a ResultViewModel, and failures are reported inside an HTTP 200 response rather than
 * through the status code.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Procurement.Enums;
using Procurement.Helpers;
using Procurement.ViewModel;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class LoginController : AbpController
    {
        readonly ISqlRepository _repository;

        public LoginController(ISqlRepository sqlRepository)
        {
            this._repository = sqlRepository;
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody]LoginViewModel login)
        {
            // Both codes start as Ok, and only the catch block switches them to BadRequest, so a
            // call that returns any list, even an empty one, reports success.
            var code = ResultCode.Ok;
            var subCode = ResultCode.Ok;
            var subMsg = "";
            dynamic items = null;
            try
            {
                // The array is built inside the try, so if login is null, reading login.Domain
                // throws here and comes back as a BadRequest result with the exception text in
                // subMsg.
                SqlParameter[] parameters =
                {
                    new SqlParameter(){ParameterName = "@Domain",Value=login.Domain,SqlDbType=System.Data.SqlDbType.VarChar},
                    new SqlParameter(){ParameterName = "@UserNo",Value=login.UserName,SqlDbType=System.Data.SqlDbType.VarChar},
                    new SqlParameter(){ParameterName = "@Password",Value=login.Password,SqlDbType=System.Data.SqlDbType.VarChar},
                    new SqlParameter(){ParameterName = "@App",Value=login.App,SqlDbType=System.Data.SqlDbType.VarChar}
                };
                items = await _repository.GetListByProcAsync(ResultSql.pr_WMS_BPM_GetUserInfo, parameters);
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }
            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            // Even after an exception the HTTP status is 200, so callers must read code, subCode
            // and subMsg to tell failure from success.
            return Ok(result);
        }
    }
}
