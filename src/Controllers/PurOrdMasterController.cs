/*
 * Exposes three read-only GET endpoints that look up purchase orders by passing query-string
 * values as VarChar parameters to stored procedures through the injected ISqlRepository. Each
 * action follows the same shape: start with a success code and null items, build the parameter
 * array, await the repository call, and on any exception keep items null and copy the exception
 * message into subMsg with both codes set to Fail. The outcome is always wrapped by
 * ResultHelper.CreateResult and returned with HTTP 200, so callers must read the codes inside the
 * result rather than the HTTP status to detect failure. The list endpoint calls
 * GetSingleListByProcAsync, while the two detail endpoints call GetListByProcAsync.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Helpers;
using Procurement.ViewModel;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    /// <summary>
    /// 采购单信息
    /// </summary>
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class PurOrdMasterController : AbpController
    {
        /// <summary>
        /// Supplied by dependency injection; every action in this controller runs its stored
        /// procedure through it, and the controller keeps no other state.
        /// </summary>
        private readonly ISqlRepository _repository;

        public PurOrdMasterController(ISqlRepository sqlRepository)
        {
            this._repository = sqlRepository;
        }

        /// <summary>
        /// 获得采购单列表
        /// </summary>
        /// <param name="domain">域</param>
        /// <param name="type">类型</param>
        /// <param name="supplier">供应商</param> 
        /// <returns>结果</returns>
        [Route("purordselectlist")]
        [HttpGet]
        public async Task<IActionResult> GetPurOrd(string domain, string type = "", string supplier = "")
        {
            // Starts as Success and only the catch block changes it, so a procedure that returns
            // no rows still reports success with whatever items the repository hands back.
            var code = Enums.ResultCode.Success;
            var subCode = Enums.ResultCode.Success;
            var subMsg = "";
            // Stays null when the call throws, so a failed result carries no data.
            dynamic items = null; 
            try
            {
                // Parameter names must match the procedure's declared parameters. Type and
                // supplier default to empty strings when the query omits them, so an absent filter
                // is sent as an empty string.
                SqlParameter[] parameters = new[] {
                    new SqlParameter{ ParameterName= "@Domain", Value= domain, SqlDbType = SqlDbType.VarChar},
                     new SqlParameter{ ParameterName= "@Type", Value= type, SqlDbType = SqlDbType.VarChar},
                    new SqlParameter{ ParameterName= "@Supplier", Value= supplier, SqlDbType = SqlDbType.VarChar}
                }; 
                items = await _repository.GetSingleListByProcAsync("pr_WMS_GetPurOrdList", parameters);
            }
            catch (Exception ex)
            {
                // The raw exception text goes to the client as the sub-message, and both codes
                // switch to Fail together.
                subMsg = ex.Message;
                code = Enums.ResultCode.Fail;
                subCode = Enums.ResultCode.Fail;
            }

            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            // Sent as 200 even when the call failed; the codes in the result tell success from
            // failure.
            return Ok(result);
        }

        /// <summary>
        /// 获得采购单详情
        /// </summary>
        /// <param name="domain">域</param>
        /// <param name="purord">采购单号</param>
        /// <param name="type">采购单类型</param>
        /// <returns>结果</returns>
        [Route("purorddetails")]
        [HttpGet]
        public async Task<IActionResult> GetPurOrdDetails(string domain, string purord, string type)
        {
            var code = Enums.ResultCode.Success;
            var subCode = Enums.ResultCode.Success;
            var subMsg = "";
            dynamic items = null;
            try
            {
                // Unlike the list action, type has no default here, so a missing query value binds
                // to null rather than an empty string.
                SqlParameter[] parameters = new[] {
                    new SqlParameter{ ParameterName= "@Domain", Value= domain, SqlDbType = SqlDbType.VarChar},
                     new SqlParameter{ ParameterName= "@PurOrd", Value= purord, SqlDbType = SqlDbType.VarChar},
                    new SqlParameter{ ParameterName= "@Type", Value= type, SqlDbType = SqlDbType.VarChar}
                };
                // This calls GetListByProcAsync, not the single-list call that the order list
                // action uses.
                items = await _repository.GetListByProcAsync("pr_WMS_GetPurOrdDetails", parameters);
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = Enums.ResultCode.Fail;
                subCode = Enums.ResultCode.Fail;
            }

            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            return Ok(result);
        }

        /// <summary>
        /// 查询采购单DN详情
        /// </summary>
        /// <param name="domain">域</param>
        /// <param name="purord">采购单号</param>
        /// <param name="nbr">DN单号</param>
        /// <returns>结果</returns>
        [Route("purordnbrdetails")]
        [HttpGet]
        public async Task<IActionResult> GetPurOrdNbrDetails(string domain, string purord, string nbr)
        {
            var code = Enums.ResultCode.Success;
            var subCode = Enums.ResultCode.Success;
            var subMsg = "";
            dynamic items = null;
            try
            {
                SqlParameter[] parameters = new[] {
                    new SqlParameter{ ParameterName= "@Domain", Value= domain, SqlDbType = SqlDbType.VarChar},
                     new SqlParameter{ ParameterName= "@PurOrd", Value= purord, SqlDbType = SqlDbType.VarChar},
                    new SqlParameter{ ParameterName= "@Nbr", Value= nbr, SqlDbType = SqlDbType.VarChar}
                };
                // Follows the same parameter pattern as the order details, but the third value is
                // the DN number, sent as @Nbr to the VMI DN details procedure.
                items = await _repository.GetListByProcAsync("pr_WMS_GetVMIPurOrdNbrDetails", parameters);
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = Enums.ResultCode.Fail;
                subCode = Enums.ResultCode.Fail;
            }

            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            return Ok(result);
        }
    }
}
