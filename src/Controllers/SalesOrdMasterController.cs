/*
 * Serves two GET endpoints for sales orders. One lists orders for a domain, type and user number,
 * and the other returns the details of one order given its number. Each action builds VarChar SQL
 * parameters from the query string, runs a single stored procedure through the injected repository
 * and returns a ResultViewModel. An exception becomes a BadRequest code inside an HTTP 200 body,
 * not an error status.
 */
using Microsoft.AspNetCore.Mvc;
using System.Data.SqlClient;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Enums;
using Procurement.Helpers;
using Procurement.ViewModel;
using System;
using System.Data;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class SalesOrdMasterController : AbpController
    {
        /// <summary>
        /// Injected data access used by both actions; the controller keeps no other state between
        /// requests.
        /// </summary>
        private readonly ISqlRepository _repository;

        public SalesOrdMasterController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 获取销售单主档
        /// </summary>
        /// <returns></returns>
        [Route("nbrselectlist")]  //Z0002 自动出入库 取值用
        [HttpGet]
        public async Task<IActionResult> Get(string domain, string type, string userno)
        {
            ResultCode code = ResultCode.Success;
            ResultCode subCode = ResultCode.Success;
            string subMsg = "";
            dynamic items = null;

            try
            {
                // The user number goes to the procedure as @UserNo alongside domain and type, and
                // each name has to match the procedure's parameter.
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter { ParameterName= "@Domain", Value=domain, SqlDbType= SqlDbType.VarChar },
                    new SqlParameter { ParameterName= "@Type", Value=type, SqlDbType= SqlDbType.VarChar },
                    new SqlParameter { ParameterName= "@UserNo", Value=userno, SqlDbType= SqlDbType.VarChar }
                };

                // If this throws, items stays null and the catch records the exception message as
                // subMsg.
                items = await _repository.GetSingleListByProcAsync("pr_WMS_GetSalesOrdList", parameters);
            }

            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }

            // code and subCode are set together in every path here, so they always hold the same
            // value when passed to CreateResult.
            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);

            return Ok(result);
        }

        /// <summary>
        /// 获取销售单明细
        /// </summary>
        /// <param name="nbr">-销售单号</param>
        /// <param name="type">类型 -Z0002 自动出入库</param>
        /// <returns></returns>
        [Route("nbrdetails")]  //Z0002 自动出入库 取值用
        [HttpGet]
        public async Task<IActionResult> GetNbrDetails(string domain, string nbr, string type)
        {
            ResultCode code = ResultCode.Success;
            ResultCode subCode = ResultCode.Success;
            string subMsg = "";
            dynamic items = null;

            try
            {
                // The order number is sent as @Nbr, and none of the arguments is checked for null
                // or empty before the call.
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter { ParameterName= "@Domain", Value=domain, SqlDbType= SqlDbType.VarChar },
                    new SqlParameter { ParameterName= "@Nbr", Value=nbr, SqlDbType= SqlDbType.VarChar },
                    new SqlParameter { ParameterName= "@Type", Value=type, SqlDbType= SqlDbType.VarChar }
                };

                // The detail action uses GetListByProcAsync, as the receipt controller's detail
                // action does, while the order list uses GetSingleListByProcAsync.
                items = await _repository.GetListByProcAsync("pr_WMS_GetSalesOrdDetails", parameters);
            }

            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }

            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);

            // Returned with HTTP 200 whether or not the procedure call succeeded.
            return Ok(result);
        }
    }
}
