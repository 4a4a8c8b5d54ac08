/*
 * Serves two GET lookups under api/NbrMaster, outside the api/wms prefix the other controllers
 * use. The nbrselectlist action returns numbers filtered by domain, number type, type and user,
 * and nbrdetails returns the rows for one number. Each action builds VarChar parameters from its
 * query string and calls one stored procedure through the shared repository. It then wraps the
 * result in a ResultViewModel and turns any exception into BadRequest codes inside a 200 response,
 * so the two actions differ only in route, parameters, procedure and repository method.
 */
using System;
using System.Data.SqlClient;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Procurement.Enums;
using Procurement.ViewModel;
using Procurement.Helpers;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class NbrMasterController : AbpController
    {
        readonly ISqlRepository _repository;

        public NbrMasterController(ISqlRepository sqlRepository)
        {
            this._repository = sqlRepository;
        }

        /// <summary>
        /// The full path is api/NbrMaster/nbrselectlist, and the four arguments come from the query
        /// string; any argument that is absent binds as null.
        /// </summary>
        [Route("nbrselectlist"), HttpGet()]
        public async Task<IActionResult> Get(string domain, string type, string nbrtype, string userno)
        {
            var code = ResultCode.Ok;
            var subCode = ResultCode.Ok;
            var subMsg = "";
            dynamic items = null;
            try
            {

                // Type and nbrtype are separate filters: nbrtype goes to @NbrType and type goes to
                // @Type, listed in a different order from the method arguments.
                var parameters =
                    new[]
                    {
                        new SqlParameter()
                        {
                            ParameterName = "@Domain", Value = domain,
                            SqlDbType = System.Data.SqlDbType.VarChar
                        },
                        new SqlParameter()
                        {
                            ParameterName = "@NbrType", Value = nbrtype,
                            SqlDbType = System.Data.SqlDbType.VarChar
                        },
                        new SqlParameter()
                        {
                            ParameterName = "@Type", Value = type, SqlDbType = System.Data.SqlDbType.VarChar
                        },
                        new SqlParameter()
                        {
                            ParameterName = "@UserNo", Value = userno, SqlDbType = System.Data.SqlDbType.VarChar
                        }
                    };
                // This action calls GetSingleListByProcAsync while nbrdetails calls
                // GetListByProcAsync, so what each puts in items comes from a different repository
                // method; keep that in mind before making the two actions share code.
                items = await _repository.GetSingleListByProcAsync(ResultSql.pr_WMS_GetNbrList, parameters);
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

        [Route("nbrdetails"), HttpGet()]
        public async Task<IActionResult> GetNbrDetails(string domain, string nbr, string type)
        {
            var code = ResultCode.Ok;
            var subCode = ResultCode.Ok;
            var subMsg = "";
            dynamic items = null;
            try
            {
                var parameters =
                    new[]
                    {
                        new SqlParameter()
                        {
                            ParameterName = "@Domain", Value = domain,
                            SqlDbType = System.Data.SqlDbType.VarChar
                        },
                        new SqlParameter()
                        {
                            ParameterName = "@Nbr", Value = nbr, SqlDbType = System.Data.SqlDbType.VarChar
                        },
                        new SqlParameter()
                        {
                            ParameterName = "@Type", Value = type, SqlDbType = System.Data.SqlDbType.VarChar
                        }
                    };
                   
                items = await _repository.GetListByProcAsync(ResultSql.pr_WMS_GetNbrDetails, parameters);
            }
            catch (Exception ex)
            {
                // As in the list action, an exception leaves items null and puts its message in
                // subMsg.
                subMsg = ex.Message;
                code = ResultCode.BadRequest;
                subCode = ResultCode.BadRequest;
            }
            
            ResultViewModel result = ResultHelper.CreateResult(code, items, subCode, subMsg);
            return Ok(result);

        }
    }
}
