/*
 * Drives each job's route once against the shared TdsServer and checks three things: the single
 * procedure it calls, the exact parameter names and values it sends, and the envelope it answers.
 * GET jobs map query values to named parameters, sometimes renaming, converting or fixing them.
 * POST jobs other than Login pass Database.Body through CreateSqlParameters. The row checks expect
 * the server to answer one row whose columns are the parameter names without @ and whose values
 * are the strings sent.
 */
using System.Net;
using Xunit;

namespace Procurement.Tests
{
    /// <summary>
    /// How a job answers. AllSets puts every result set in data as an array of arrays. FirstSet
    /// puts only the first set's rows in data. Done reports only the procedure's outcome in subMsg.
    /// These mirror the three shapes ISqlRepository returns.
    /// </summary>
    public enum Answer { AllSets, FirstSet, Done }

    /// <summary>
    /// One row a job: the request, the procedure it must reach with its parameters, and what the envelope says.
    /// </summary>
    [Collection(nameof(Database))]
    public class JobTests
    {
        private const string Posted = "@domain=D1&@barcode=B1";
        /// <summary>
        /// Shared through the Database collection, so Server.Calls keeps calls from earlier tests
        /// until cleared.
        /// </summary>
        private readonly Database _database;

        public JobTests(Database database)
        {
            _database = database;
        }

        [Theory]
        [InlineData("POST /api/wms/Login {\"domain\":\"D1\",\"userName\":\"U1\",\"password\":\"P1\",\"app\":\"A1\"}", "pr_WMS_BPM_GetUserInfo", "@Domain=D1&@UserNo=U1&@Password=P1&@App=A1", Answer.AllSets)]
        [InlineData("GET /api/wms/MobileTask?typeid=T1&userno=U1&page=2", "pr_WMS_BPM_GetMobileTaskList", "@TypeID=T1&@UserNo=U1&@Page=2", Answer.AllSets)]
        [InlineData("GET /api/NbrMaster/nbrselectlist?domain=D1&type=T1&nbrtype=N1&userno=U1", "pr_WMS_GetNbrList", "@Domain=D1&@NbrType=N1&@Type=T1&@UserNo=U1", Answer.FirstSet)]
        [InlineData("GET /api/NbrMaster/nbrdetails?domain=D1&nbr=N1&type=T1", "pr_WMS_GetNbrDetails", "@Domain=D1&@Nbr=N1&@Type=T1", Answer.AllSets)]
        [InlineData("GET /api/wms/BarcodeTrace?domain=D1&barcode=B1", "pr_WMS_GetBarcodeTraceList", "@Domain=D1&@BarCode=B1", Answer.AllSets)]
        [InlineData("GET /api/wms/BarcodeTrace/hist?domain=D1&type=T1&barcode=B1&recid=7", "pr_WMS_GetBarcodeTransHistList", "@Domain=D1&@Type=T1&@BarCode=B1&@RecID=7", Answer.AllSets)]
        [InlineData("GET /api/wms/BarcodeTrace/single?domain=D1&barcode=B1&isapp=true", "pr_SFM_SingleLabelBarcodeTrackHist", "@Domain=D1&@BarCode=B1&@IsApp=1", Answer.AllSets)]
        [InlineData("GET /api/wms/Common/init?type=T1", "pr_WMS_GetCommonInit", "@Type=T1", Answer.AllSets)]
        [InlineData("GET /api/wms/Common/scanbarcode?domain=D1&purord=P1&barcode=B1&type=T1&userno=U1", "pr_WMS_GetBarCodes", "@Domain=D1&@PurOrd=P1&@BarCode=B1&@Type=T1&@UserNo=U1", Answer.AllSets)]
        [InlineData("GET /api/wms/Common/commonlist?domain=D1&type=T1&keyword=K1&keyword2=K2", "pr_WMS_GetCommonList", "@Domain=D1&@Type=T1&@KeyWord=K1&@KeyWord2=K2", Answer.FirstSet)]
        [InlineData("GET /api/PurOrdRctMaster/receiverselectlist?domain=D1&type=T1", "pr_WMS_GetPurOrdRctList", "@Domain=D1&@Type=T1", Answer.FirstSet)]
        [InlineData("GET /api/PurOrdRctMaster/purordrctdetails?domain=D1&receiver=R1&type=T1", "pr_WMS_GetPurOrdRctDetails", "@Domain=D1&@Receiver=R1&@Type=T1", Answer.AllSets)]
        [InlineData("GET /api/SalesOrdMaster/nbrselectlist?domain=D1&type=T1&userno=U1", "pr_WMS_GetSalesOrdList", "@Domain=D1&@Type=T1&@UserNo=U1", Answer.FirstSet)]
        [InlineData("GET /api/SalesOrdMaster/nbrdetails?domain=D1&nbr=N1&type=T1", "pr_WMS_GetSalesOrdDetails", "@Domain=D1&@Nbr=N1&@Type=T1", Answer.AllSets)]
        [InlineData("GET /api/wms/InventoryCycle/batch?domain=D1&strDetails1=S1", "pr_WMS_GetInventoryCycleBatch", "@Domain=D1&@Details=S1", Answer.AllSets)]
        [InlineData("GET /api/SuppMaster/suppselectlist?domain=D1", "pr_WMS_GetCommonList", "@Domain=D1&@Type=suppselectlist&@KeyWord=&@KeyWord2=", Answer.FirstSet)]
        [InlineData("GET /api/wms/InvSearch?domain=D1&location=L1&shelf=S1&itemnum=I1&page=2", "pr_WMS_GetInvSearchList", "@Domain=D1&@Location=L1&@Shelf=S1&@ItemNum=I1&@Page=2", Answer.AllSets)]
        [InlineData("GET /api/wms/InvSearch/fifo?domain=D1&location=L1&itemnum=I1", "pr_WMS_GetInvFIFOList", "@Domain=D1&@Location=L1&@ItemNum=I1", Answer.FirstSet)]
        [InlineData("GET /api/wms/LableQuery?domain=D1&location=L1&shelf=S1&page=2", "pr_WMS_GetLableQueryWIPList", "@Domain=D1&@Location=L1&@Shelf=S1&@Page=2", Answer.AllSets)]
        [InlineData("GET /api/LocationMaster/locationselectlist?domain=D1&userno=U1", "pr_WMS_GetCommonList", "@Domain=D1&@Type=locationselectlist&@KeyWord=U1&@KeyWord2=", Answer.FirstSet)]
        [InlineData("GET /api/LocationShelfMaster/shelfselectlist?domain=D1&location=L1&type=T1", "pr_WMS_GetCommonList", "@Domain=D1&@Type=shelfselectlist&@KeyWord=L1&@KeyWord2=T1", Answer.FirstSet)]
        [InlineData("GET /api/PurOrdMaster/purordselectlist?domain=D1&type=T1&supplier=S1", "pr_WMS_GetPurOrdList", "@Domain=D1&@Type=T1&@Supplier=S1", Answer.FirstSet)]
        [InlineData("GET /api/PurOrdMaster/purorddetails?domain=D1&purord=P1&type=T1", "pr_WMS_GetPurOrdDetails", "@Domain=D1&@PurOrd=P1&@Type=T1", Answer.AllSets)]
        [InlineData("GET /api/PurOrdMaster/purordnbrdetails?domain=D1&purord=P1&nbr=N1", "pr_WMS_GetVMIPurOrdNbrDetails", "@Domain=D1&@PurOrd=P1&@Nbr=N1", Answer.AllSets)]
        [InlineData("POST /api/wms/MergeBarcode", "pr_WMS_SaveMergeBarcode", Posted, Answer.AllSets)]
        [InlineData("POST /api/wms/MoveOpConfirm", "pr_WMS_SaveMoveOpConfirm", Posted, Answer.Done)]
        [InlineData("POST /api/wms/OutsideLabelRecord", "pr_WMS_SaveOutsideLabelRecord", Posted, Answer.Done)]
        [InlineData("POST /api/wms/PackageAppend", "pr_WMS_SavePackageAppend", Posted, Answer.AllSets)]
        [InlineData("POST /api/wms/PackageGroupAppend", "pr_WMS_SavePackageGroupAppend", Posted, Answer.Done)]
        [InlineData("POST /api/wms/PackingReturn", "pr_WMS_SavePackingReturn", Posted, Answer.Done)]
        [InlineData("POST /api/wms/PlanInBoundH5", "pr_WMS_SavePlanInBound", Posted, Answer.Done)]
        [InlineData("POST /api/wms/PlanOutBoundH5", "pr_WMS_SavePlanOutBound", Posted, Answer.Done)]
        [InlineData("POST /api/wms/PrepareGoods", "pr_WMS_SavePrepareGoods", Posted, Answer.Done)]
        [InlineData("POST /api/wms/PrepareMaterial", "pr_WMS_SavePrepareMaterial", Posted, Answer.Done)]
        [InlineData("POST /api/wms/ProcessingByOtherOp", "pr_WMS_SaveProcessingByOtherOp", Posted, Answer.Done)]
        [InlineData("POST /api/wms/BarCodeUnfreezing", "pr_WMS_SaveBarCodeUnfreezing", Posted, Answer.Done)]
        [InlineData("POST /api/wms/BreakUpBarcode", "pr_WMS_SaveBreakUpBarcodes", Posted, Answer.AllSets)]
        [InlineData("POST /api/wms/CancelPurOrdRct", "pr_WMS_CancelPurOrdRct", Posted, Answer.Done)]
        [InlineData("POST /api/wms/CancelSalesOrdH5", "pr_WMS_SaveCancelSalesOrd", Posted, Answer.Done)]
        [InlineData("POST /api/wms/CommissionIssOp", "pr_WMS_SaveCommissionIssOp", Posted, Answer.Done)]
        [InlineData("POST /api/wms/CommissionMoveOp", "pr_WMS_SaveCommissionMoveOp", Posted, Answer.Done)]
        [InlineData("POST /api/wms/CommissionMoveOp/cancel", "pr_WMS_SaveCommissionMoveOpCancel", Posted, Answer.Done)]
        [InlineData("POST /api/wms/CommissionRctOp", "pr_WMS_SaveCommissionRctOp", Posted, Answer.Done)]
        [InlineData("POST /api/wms/CommissionRctOp/cancel", "pr_WMS_SaveCommissionRctOpCancel", Posted, Answer.Done)]
        [InlineData("POST /api/wms/ConversionMaterial", "pr_WMS_SaveConversionMaterial", Posted, Answer.Done)]
        [InlineData("POST /api/wms/CycleCounting", "pr_WMS_SaveCycleCounting", Posted, Answer.Done)]
        [InlineData("POST /api/wms/CycleCountingShelf", "pr_WMS_SaveCycleCountingShelf", Posted, Answer.Done)]
        [InlineData("POST /api/wms/DirectInBound", "pr_WMS_DirectInBound", Posted, Answer.Done)]
        [InlineData("POST /api/wms/SalesOrdRelationTrading", "pr_WMS_SaveSalesOrdRelationTrading", Posted, Answer.Done)]
        [InlineData("POST /api/wms/SalesOrdRelationTrading/noso", "pr_WMS_SaveSalesOrdRelationTradingNoSO", Posted, Answer.Done)]
        [InlineData("POST /api/wms/ScanPacking", "pr_WMS_SaveScanPacking", Posted, Answer.Done)]
        [InlineData("POST /api/wms/DirectOutBound", "pr_WMS_DirectOutBound", Posted, Answer.Done)]
        [InlineData("POST /api/wms/DirectTransfer", "pr_WMS_SaveDirectTransfer", Posted, Answer.Done)]
        [InlineData("POST /api/wms/InspectionConfirm", "pr_WMS_SaveInspectionConfirm", Posted, Answer.Done)]
        [InlineData("POST /api/wms/InspectionKanbanOp", "pr_WMS_SaveInspectionKanbanOp", Posted, Answer.Done)]
        [InlineData("POST /api/wms/InspectionScrap", "pr_WMS_SaveInspectionScrap", Posted, Answer.Done)]
        [InlineData("POST /api/wms/InvMove", "pr_WMS_SaveInvMove", Posted, Answer.Done)]
        [InlineData("POST /api/wms/InvMove/bynbr", "pr_WMS_SaveInvMoveByNbr", Posted, Answer.Done)]
        [InlineData("POST /api/wms/InventoryCheck", "pr_WMS_SaveInventoryCheck", Posted, Answer.Done)]
        [InlineData("POST /api/wms/InventoryCycle", "pr_WMS_SaveInventoryCycle", Posted, Answer.Done)]
        [InlineData("POST /api/wms/ScanStorageConfirm/confirm", "pr_WMS_SaveProductStorage", Posted, Answer.Done)]
        [InlineData("POST /api/wms/ScanStorageConfirm/cancel", "pr_WMS_BPM_SaveScanStorageCancel", Posted, Answer.Done)]
        [InlineData("POST /api/wms/ScanStorageConfirm/confirmbox", "pr_WMS_SaveProductStorageByBox", Posted, Answer.Done)]
        [InlineData("POST /api/wms/ScanStorage", "pr_WMS_SaveScanStorage", Posted, Answer.AllSets)]
        [InlineData("POST /api/wms/ShipperConfim/confirm", "pr_WMS_SaveShipperConfim", Posted, Answer.Done)]
        [InlineData("POST /api/wms/ShipperConfim/cancel", "pr_WMS_SavePrepareGoodsCancel", Posted, Answer.Done)]
        [InlineData("POST /api/wms/SingleBarCodeInit", "pr_WMS_SaveSingleBarCodeInit", Posted, Answer.Done)]
        [InlineData("POST /api/wms/SingleBarCodeRework", "pr_WMS_SaveSingleBarCodeRework", Posted, Answer.Done)]
        [InlineData("POST /api/wms/TWorkOrdMaterialReturnH5", "pr_WMS_SaveTWorkOrdMaterialReturn", Posted, Answer.Done)]
        [InlineData("POST /api/wms/TransferOrderConfirm", "pr_WMS_SaveTransferOrderConfirm", Posted, Answer.Done)]
        [InlineData("POST /api/wms/TurnoverBoxMoveQty", "pr_WMS_SaveTurnoverBoxMoveQty", Posted, Answer.Done)]
        [InlineData("POST /api/wms/InvUpShelf", "pr_WMS_BPM_SaveInvUpShelf", Posted, Answer.Done)]
        [InlineData("POST /api/wms/PurOrdNbrVMIBarcode", "pr_WMS_BPM_VMIPurOrdAndPurOrdNbrByBarcode", Posted, Answer.Done)]
        [InlineData("POST /api/wms/PurOrdRctBarcode", "pr_WMS_BPM_RctPurOrdAndPurOrdByBarcode", Posted, Answer.Done)]
        [InlineData("POST /api/wms/PurOrdRctBarcode/reconfirmqty", "pr_WMS_SavePurOrdRctByReconfirmQty", Posted, Answer.Done)]
        [InlineData("POST /api/wms/PurOrdRctBarcode/suppbarcode", "pr_WMS_CreateBarCodeSuppCode", Posted, Answer.AllSets)]
        public async Task Job_calls_its_procedure_and_answers_code_200(string request, string procedure, string parameters, Answer answer)
        {
            // Tests in one collection run one at a time, so after clearing, the only calls
            // recorded are this request's.
            _database.Server.Calls.Clear();
            var (status, json) = await Database.Send(_database.App.CreateClient(), request);

            // Jobs answer HTTP 200 even on failure, as ErrorPathTests shows, so the envelope's
            // code carries the real outcome.
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(200, json.GetProperty("code").GetInt32());
            // Exactly one procedure call per request: a second call or none fails here.
            var call = Assert.Single(_database.Server.Calls);
            // Several routes share a procedure, such as pr_WMS_GetCommonList, so the name alone
            // does not identify the job; the parameters below do.
            Assert.Equal(procedure, call.Procedure);
            // Worked example: "@Type=suppselectlist&@KeyWord=&@KeyWord2=" gives @Type →
            // suppselectlist, @KeyWord → "" and @KeyWord2 → "", so an empty query slot must arrive
            // as an empty string rather than NULL. Only the first two pieces of each pair are
            // kept, so a value can't contain '&' or '='.
            var expected = parameters.Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
            // Names and values must both match: a parameter sent as @Barcode instead of @BarCode,
            // or a bool sent as True instead of 1, fails here.
            Assert.Equal(expected, call.Parameters.ToDictionary());
            if (answer == Answer.Done)
            {
                // A Done envelope carries no rows; subMsg holds the "0" that GetResultByProcAsync
                // gives when the procedure completes.
                Assert.Equal("0", json.GetProperty("subMsg").GetString());
                // Nothing more to check for Done jobs, since their data holds no rows.
                return;
            }
            var sets = json.GetProperty("data");
            // AllSets data is an array of result sets, so its single set is unwrapped first;
            // FirstSet data is already that set's row array. For the InvMove-style FirstSet rows,
            // data looks like [{"Domain":"D1",…}], and for AllSets it looks like
            // [[{"Domain":"D1",…}]]. Either way exactly one row must be present.
            var row = Assert.Single((answer == Answer.AllSets ? Assert.Single(sets.EnumerateArray()) : sets).EnumerateArray());
            // Each expected key loses its @, so @IsApp=1 expects column IsApp holding "1".
            // GetString throws if a value comes back as a number or another non-string kind, so
            // values must be echoed as strings.
            Assert.Equal(expected.ToDictionary(p => p.Key.TrimStart('@'), p => p.Value),
                row.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetString()));
        }
    }
}
