/*
 * Names alias three numbers: 200 for success, 400 for refusals, 500 for errors.
 */
namespace Procurement.Enums
{
    public enum ResultCode
    {
        Ok = 200,
        Success = 200,
        BadRequest = 400,
        Fail = 400,
        CallFailure = 400,
        Error = 500,
        SystemError = 500,
        ServeError = 500
    }
}
