/*
 * Builds a ResultViewModel from its four parts, copying each argument into the matching property
 * without checks.
 */
using Procurement.Enums;
using Procurement.ViewModel;

namespace Procurement.Helpers
{
    public static class ResultHelper
    {
        public static ResultViewModel CreateResult(ResultCode code, object data, ResultCode subCode, string subMsg)
        {
            return new ResultViewModel { Code = code, Data = data, SubCode = subCode, SubMsg = subMsg };
        }
    }
}
