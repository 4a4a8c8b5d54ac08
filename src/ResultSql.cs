/*
 * Holds the stored procedure names that the controllers pass to the SQL repository. Each
 * constant's value is identical to its identifier, so renaming a constant alone leaves the called
 * procedure unchanged.
 */
namespace Procurement
{
    public static class ResultSql
    {
        #region StoreProcedure

        public const string pr_WMS_GetNbrList = "pr_WMS_GetNbrList";
        public const string pr_WMS_GetNbrDetails = "pr_WMS_GetNbrDetails";
        public const string pr_WMS_BPM_GetMobileTaskList = "pr_WMS_BPM_GetMobileTaskList";
        public const string pr_WMS_BPM_GetUserInfo = "pr_WMS_BPM_GetUserInfo";

        //DML
        public const string pr_WMS_SaveMoveOpReceive = "pr_WMS_SaveMoveOpReceive";
        public const string pr_WMS_SaveMoveOpConfirm = "pr_WMS_SaveMoveOpConfirm";
        public const string pr_WMS_SaveMergeBarcode = "pr_WMS_SaveMergeBarcode";

        #endregion
    }
}
