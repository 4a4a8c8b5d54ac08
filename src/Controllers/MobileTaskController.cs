/*
 * Returns mobile tasks from api/wms/MobileTask for a GET whose query string supplies a type, a
 * user number and a page. The three values go in that order as SQL parameters to the
 * mobile-task-list procedure through the repository. The rows come back wrapped in a
 * ResultViewModel, and any exception is reported in the body rather than the HTTP status.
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
    public class MobileTaskController : AbpController
    {
        readonly ISqlRepository _repository;

        public MobileTaskController(ISqlRepository sqlRepository)
        {
            this._repository = sqlRepository;
        }

        [HttpGet()]
        public async Task<IActionResult> Get(string typeid = "Wms", string userno="",int page = 0)
        {
            var code = ResultCode.Ok;
            var subCode = ResultCode.Ok;
            var subMsg = "";
            dynamic items = null;
            try
            {
                SqlParameter[] parameters =
                {
                    new SqlParameter(){ParameterName = "@TypeID",Value=typeid,SqlDbType=System.Data.SqlDbType.VarChar},
                    new SqlParameter(){ParameterName = "@UserNo",Value=userno,SqlDbType=System.Data.SqlDbType.VarChar},
                    new SqlParameter(){ParameterName = "@Page",Value=page,SqlDbType=System.Data.SqlDbType.Int}
                };
                items = await _repository.GetListByProcAsync(ResultSql.pr_WMS_BPM_GetMobileTaskList, parameters);
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }
            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            return Ok(result);
        }
    }
}
