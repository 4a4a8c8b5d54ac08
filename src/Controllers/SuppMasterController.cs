/*
 * Exposes a GET endpoint at api/SuppMaster/suppselectlist, with no wms segment in the route, that
 * returns a supplier select list for the domain given in the query string. The list is fetched
 * through the shared Common service rather than through a stored procedure called here directly.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Enums;
using Procurement.Helpers;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    /// <summary>
    /// 供应商
    /// </summary>
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class SuppMasterController : AbpController
    {
        private readonly ISqlRepository _repository;
        public SuppMasterController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 供应商
        /// </summary>
        /// <returns></returns>
        [Route("suppselectlist")]
        [HttpGet]
        public async Task<IActionResult> Get(string domain)
        {
            // The codes start as Success because there is no status flag to check; only an
            // exception switches them to ServeError.
            ResultCode code = ResultCode.Success;
            ResultCode subCode = ResultCode.Success;
            string subMsg = "";
            dynamic items = null;
            try
            {
                // A new Common instance is built for each request around the injected repository.
                Procurement.Services.Common common = new Procurement.Services.Common(_repository);

                // A missing domain query value binds as null and is passed on as it is; if this
                // call throws, items stays null.
                items = await common.GetCommonItems(domain, "suppselectlist", "", "");
            }
            catch (Exception ex)
            {
                subMsg = ex.Message;
                code = ResultCode.ServeError;
                subCode = ResultCode.ServeError;
            }

            var result = ResultHelper.CreateResult(code, items, subCode, subMsg);

            return Ok(result);
        }
    }
}
