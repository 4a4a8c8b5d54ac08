/*
 * Response envelope: a main ResultCode with its data, plus a secondary code and message.
 */
using Procurement.Enums;

namespace Procurement.ViewModel
{
    public class ResultViewModel
    {
        public ResultCode Code { get; set; }
        public object Data { get; set; }
        public ResultCode SubCode { get; set; }
        public string SubMsg { get; set; }
    }
}
