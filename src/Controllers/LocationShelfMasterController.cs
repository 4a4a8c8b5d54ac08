/*
 * Returns a shelf selection list for a domain through the same Common lookup used for locations,
 * with location and type as its filter arguments, and wraps the items in a ResultViewModel. Errors
 * still reply with HTTP 200, carrying SystemError codes, the exception message and null data.
 */
using Microsoft.AspNetCore.Mvc;
using Procurement.EntityFrameworkCore.SqlRepositories;
using Procurement.Enums;
using Procurement.Helpers;
using Procurement.Services;
using Procurement.ViewModel;
using System;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc;

namespace Procurement.Controllers
{
    /// <summary>
    /// Unlike the wms controllers this one sits under api/LocationShelfMaster, so the full route is
    /// api/LocationShelfMaster/shelfselectlist.
    /// </summary>
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class LocationShelfMasterController : AbpController
    {
        private readonly ISqlRepository _repository;
        public LocationShelfMasterController(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 获取
        /// </summary>
        [Route("shelfselectlist")]
        [HttpGet]
        public async Task<IActionResult> Get(string domain, string location = "", string type = "")
        {
            var code = ResultCode.Success;
            var subCode = ResultCode.Success;
            var subMsg = "";
            object items = null;

            try
            {
                var common = new Common(_repository);
                // Both filters default to empty strings, which are passed to Common unchanged.
                items = await common.GetCommonItems(domain, "shelfselectlist", location, type);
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
