/*
 * Exposes two read-only GET endpoints for receipt data. Each packs its query-string arguments into
 * VarChar SQL parameters, runs one stored procedure through the injected ISqlRepository and wraps
 * what comes back in a ResultViewModel from ResultHelper.CreateResult. A failure in the procedure
 * call is caught and reported in the response body, not as an HTTP error status, so callers must
 * check the result codes rather than the status.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Enums;
using Procurement.Helpers;
using Procurement.ViewModel;
using System.Data;
using System.Threading.Tasks;
using System;
using Volo.Abp.AspNetCore.Mvc;
using System.Data.SqlClient;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class PurOrdRctMasterController : AbpController
    {
        /// <summary>
        /// Injected repository shared by both actions and their only route to the database.
        /// </summary>
        private readonly ISqlRepository _repository;

        public PurOrdRctMasterController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        #region 收货单主档

        /// <summary>
        /// 获取收货人
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="type">类型</param>
        /// <returns></returns>
        [Route("receiverselectlist")]  //Z0001 自动出入库
        [HttpGet]
        public async Task<IActionResult> Get(string domain, string type = "")
        {
            // Both codes start as Success and switch to BadRequest only in the catch block, so a
            // call that returns normally reports success.
            ResultCode code = ResultCode.Success;
            ResultCode subCode = ResultCode.Success;
            string subMsg = "";
            dynamic items = null;

            try
            {
                // The names must match the procedure's declared parameters; when type is omitted
                // from the query it is sent as an empty string.
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter { ParameterName= "@Domain", Value=domain, SqlDbType= SqlDbType.VarChar },
                    new SqlParameter { ParameterName= "@Type", Value=type, SqlDbType= SqlDbType.VarChar }
                };

                items = await _repository.GetSingleListByProcAsync("pr_WMS_GetPurOrdRctList", parameters);
            }

            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }

            // If the call threw, items is still null, so the body carries the exception text in
            // subMsg and no data.
            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);

            // Ok always produces HTTP 200, so success and failure are told apart only by code and
            // subCode inside the body.
            return Ok(result);
        }
        /// <summary>
        /// 获取收货单明细
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="receiver">收货人</param>
        /// <param name="type">类型</param>
        /// <returns></returns>
        [Route("purordrctdetails")]  //Z0001 自动出入库
        [HttpGet]
        public async Task<IActionResult> GetPurOrdRctDetails(string domain, string receiver, string type)
        {
            // Same error pattern as Get: the codes turn to BadRequest only if the repository call
            // throws.
            ResultCode code = ResultCode.Success;
            ResultCode subCode = ResultCode.Success;
            string subMsg = "";
            dynamic items = null;

            try
            {
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter { ParameterName= "@Domain", Value=domain, SqlDbType= SqlDbType.VarChar },
                    new SqlParameter { ParameterName= "@Receiver", Value=receiver, SqlDbType= SqlDbType.VarChar },
                    new SqlParameter { ParameterName= "@Type", Value=type, SqlDbType= SqlDbType.VarChar }
                };

                // This detail action calls GetListByProcAsync, while the list action Get calls
                // GetSingleListByProcAsync.
                items = await _repository.GetListByProcAsync("pr_WMS_GetPurOrdRctDetails", parameters);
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

        #endregion
    }
}
