// Stand-in for the warehouse add-on: storage locations (TORDENIA_OSLO) and the stock on them.
using System;
using System.Collections.Generic;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data.DataObjects;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public class TordeniaOseStorageLocationProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaOseStorageLocationProvider));

        public TordeniaOseStorageLocationProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The stock to take for the quantity of the item from the locations of the tank: free stock
        /// in a quality status usable for production, first expiring first. Too little stock
        /// throws; isFullLUDistributed tells whether every stock row is taken whole.
        /// </summary>
        public List<InventoryItemInfo> GetItemsToConsume(string tankNr, string locationCode, string itemCode, string batchNumber, string secondBatchNumber,
            DateTime? bestBeforeDate, string qualityStatusCode, double quantity, bool onlyFullLogisticUnits, out bool isFullLUDistributed)
        {
            var items = new List<InventoryItemInfo>();
            double toTake = quantity;
            isFullLUDistributed = true;
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log,
                "SELECT [I].[StorageLocation], [I].[LogUnitIdentKey], [L].[SSCC], [I].[ItemCode], [T].[ItemName], [I].[BatchNumber], [I].[BatchNumber2], [I].[BestBeforeDate]," +
                " [I].[QualityStatusCode], [I].[Quantity] FROM [TORDENIA_INVE] [I] INNER JOIN [TORDENIA_OSLO] [O] ON [O].[Code] = [I].[StorageLocation]" +
                " INNER JOIN [TORDENIA_QUST] [Q] ON [Q].[Code] = [I].[QualityStatusCode] LEFT JOIN [TORDENIA_LUID] [L] ON [L].[InternalKey] = [I].[LogUnitIdentKey]" +
                " LEFT JOIN [OITM] [T] ON [T].[ItemCode] = [I].[ItemCode]" +
                " WHERE [O].[TankNr] = @p0 AND [I].[ItemCode] = @p1 AND [I].[Quantity] > 0 AND [Q].[CanBeUsedForProduction] = 'Y' AND COALESCE([L].[Locked], 'N') = 'N'" +
                " ORDER BY CASE WHEN [I].[BestBeforeDate] IS NULL THEN 1 ELSE 0 END, [I].[BestBeforeDate], [I].[StorageLocation]", Connection, tankNr, itemCode))
            {
                for (; !rs.EoF && SboQuantity.IsGreaterThanZero(toTake, 6); rs.MoveNext())
                {
                    double onStock = rs.GetTypedValue<double>("Quantity");
                    double taken = Math.Min(onStock, toTake);
                    isFullLUDistributed &= taken >= onStock;
                    toTake = Math.Round(toTake - taken, 6);
                    items.Add(new InventoryItemInfo
                    {
                        ItemCode = rs.GetTypedValue<string>("ItemCode"),
                        ItemDescription = rs.GetTypedValue<string>("ItemName"),
                        LocationCode = rs.GetTypedValue<string>("StorageLocation"),
                        LogisticUnitIdentKey = rs.GetTypedValue<int?>("LogUnitIdentKey"),
                        SSCC = rs.GetTypedValue<string>("SSCC"),
                        BatchNumber = rs.GetTypedValue<string>("BatchNumber"),
                        SecondBatchNumber = rs.GetTypedValue<string>("BatchNumber2"),
                        BestBeforeDate = rs.GetTypedValue<DateTime?>("BestBeforeDate"),
                        QualityStatusCode = rs.GetTypedValue<string>("QualityStatusCode"),
                        Quantity = taken
                    });
                }
            }
            if (SboQuantity.IsGreaterThanZero(toTake, 6))
            {
                throw new FensanixException(FensanixErrors.NotEnoughStockToPerformIssue(s_log, itemCode, "tank " + tankNr, quantity, quantity - toTake));
            }
            return items;
        }
    }
}
