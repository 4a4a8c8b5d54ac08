/*
 * Serves read-only lookups as three GET actions under api/wms/Common: init, scanbarcode and
 * commonlist. The first two build SqlParameters from query-string values and call a stored
 * procedure that returns a list. The third passes its values to a Common service built on the same
 * repository. Unlike the save controllers, the codes here start at Success and drop to BadRequest
 * only when an exception is thrown, in which case no data is returned. Every response, failed or
 * not, is HTTP 200 with a result model.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using System.Data;
using System.Data.SqlClient;
using Procurement.Enums;
using Procurement.Helpers;
using Procurement.ViewModel;
using Procurement.Services;

using Volo.Abp.AspNetCore.Mvc;
namespace Procurement.Controllers
{
    /// <summary>
    /// 通用
    /// </summary>
    [Produces("application/json")]
    [Route("api/wms/[controller]")]
    public class CommonController : AbpController
    {
        /// <summary>
        /// Shared repository, used directly for stored-procedure calls and handed to the Common
        /// service in commonlist.
        /// </summary>
        private readonly ISqlRepository _repository;
        public CommonController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [Route("init")]
        [HttpGet]
        public async Task<IActionResult> Get(string type)
        {
            // Success is the default, so any call that completes, even one returning an empty
            // list, is reported as success.
            ResultCode code = ResultCode.Success;
            ResultCode subCode = ResultCode.Success;
            string subMsg = "";
            // Stays null if the procedure throws, so an error response carries no data.
            dynamic items = null;

            try
            {
                // One VarChar parameter; for example, GET api/wms/Common/init?type=X calls
                // pr_WMS_GetCommonInit with @Type = "X".
                SqlParameter[] parameters = {
                             new SqlParameter(){ParameterName="@Type",Value= type,SqlDbType=SqlDbType.VarChar }
                        };
                items = await _repository.GetListByProcAsync("pr_WMS_GetCommonInit", parameters);
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }
            // Rows from the procedure are passed as the result data; subMsg is empty unless an
            // exception set it.
            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            return Ok(result);
        }

        /// <summary>
        /// 扫描条码
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="purord"></param>
        /// <param name="barcode"></param>
        /// <param name="type"></param>
        /// <param name="userno"></param>
        /// <returns></returns>
        [Route("scanbarcode")]
        [HttpGet]
        public async Task<IActionResult> Get(string domain, string purord, string barcode, string type, string userno = "")
        {
            // All three actions are named Get; they are told apart only by their routes.
            ResultCode code = ResultCode.Success;
            ResultCode subCode = ResultCode.Success;
            string subMsg = "";
            dynamic items = null;

            try
            {
                // Five VarChar parameters in this order; when the query omits userno, @UserNo
                // receives an empty string from the default.
                SqlParameter[] parameters = {
                            new SqlParameter(){ParameterName="@Domain",Value= domain,SqlDbType=SqlDbType.VarChar },
                            new SqlParameter(){ParameterName="@PurOrd",Value= purord,SqlDbType=SqlDbType.VarChar },
                            new SqlParameter(){ParameterName="@BarCode",Value= barcode,SqlDbType=SqlDbType.VarChar },
                             new SqlParameter(){ParameterName="@Type",Value= type,SqlDbType=SqlDbType.VarChar },
                              new SqlParameter(){ParameterName="@UserNo",Value=userno,SqlDbType=SqlDbType.VarChar }
                        };
                // Barcode lookup; items hold whatever list the procedure returns for this domain,
                // order, barcode and type.
                items = await _repository.GetListByProcAsync("pr_WMS_GetBarCodes", parameters);
            }
            catch (Exception ex)
            {
                // On an exception, the message is returned with BadRequest codes and null data.
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }
            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            return Ok(result);
        }

        /// <summary>
        /// 通用查询
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [Route("commonlist")]
        [HttpGet]
        public async Task<IActionResult> Get(string domain, string type, string keyword = "", string keyword2 = "")
        {
            ResultCode code = ResultCode.Success;
            ResultCode subCode = ResultCode.Success;
            string subMsg = "";
            dynamic items = null;
            try
            {
                // A new Common instance is created for every request and given this controller's
                // repository; keyword and keyword2 are empty strings when omitted.
                Common common = new Common(_repository);
                items = await common.GetCommonItems(domain, type, keyword, keyword2);
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }
            // Same wrapping as the other actions: data on success, null data and the exception
            // text on failure.
            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            return Ok(result);
        }
    }
}
