// Stand-in for the warehouse add-on: producing a production order's item on a locked logistic unit.
using System;
using System.Collections.Generic;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Sbo.Garratec.Data.DataObjects;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public partial class TordeniaProductionOrderProvider
    {
        /// <summary>
        /// Configuration code of the setting: Y moves the order's items to the production line before
        /// producing.
        /// </summary>
        public const string CODE_AUTO_MOVE_BOM_ITEMS = "PRD_AUTOMOVE";
        /// <summary>
        /// Configuration code of the setting: Y lets that move take stock from any location, not only
        /// from the line's input location.
        /// </summary>
        public const string CODE_MOVE_FROM_REST = "PRD_MOVEREST";

        /// <summary>
        /// Unlocked stock of an item (@p0) on a location (@p1; null is every location).
        /// </summary>
        private const string FreeStockCondition = "[TORDENIA_INVE].[ItemCode] = @p0 AND (@p1 IS NULL OR [TORDENIA_INVE].[StorageLocation] = @p1)" +
            " AND " + TordeniaLogisticUnitIDProvider.NotOnLockedUnitCondition;

        private const string BomLinesQuery = "SELECT [WOR1].[ItemCode], [WOR1].[BaseQty] FROM [WOR1] INNER JOIN [OITM] ON [OITM].[ItemCode] = [WOR1].[ItemCode]" +
            " WHERE [WOR1].[DocEntry] = @p0 AND [OITM].[InvntItem] = 'Y' AND [WOR1].[BaseQty] > 0 ORDER BY [WOR1].[LineNum]";

        public bool AutoMoveAllItemsLinkedToBom()
        {
            return new TordeniaConfigProvider(Connection).IsSettingOn(CODE_AUTO_MOVE_BOM_ITEMS);
        }

        public bool AllowToMoveStockFromRestToProdLineLocation()
        {
            return new TordeniaConfigProvider(Connection).IsSettingOn(CODE_MOVE_FROM_REST);
        }

        /// <summary>
        /// How much of the order's item its BOM lines (BaseQty per unit) allow from the unlocked stock
        /// on the location, or on every location when the carriers are not all kept on one; null when
        /// the order has no stock-managed BOM line.
        /// </summary>
        public double? GetMaximumQuantityToProduce(int productionOrderDocEntry, double quantity, bool allOnOneLocation, string locationCode, TordeniaItemInfo itemInfo)
        {
            double? maximum = null;
            using (ISboRecordset bom = SboRecordsetHelper.RunQuery(s_log, BomLinesQuery, Connection, productionOrderDocEntry))
            {
                for (; !bom.EoF; bom.MoveNext())
                {
                    string component = bom.GetTypedValue<string>("ItemCode");
                    double stock = Convert.ToDouble(Connection.ExecuteScalar("SELECT COALESCE(SUM([Quantity]), 0) FROM [TORDENIA_INVE] WHERE " + FreeStockCondition,
                        component, allOnOneLocation ? locationCode : null));
                    double possible = stock / bom.GetTypedValue<double>("BaseQty");
                    maximum = maximum.HasValue ? Math.Min(maximum.Value, possible) : possible;
                }
            }
            s_log.InfoFormat("Production order {0}: {1} of '{2}' asked, at most {3} possible", productionOrderDocEntry, quantity, itemInfo.ItemCode, maximum);
            return maximum;
        }

        /// <summary>
        /// In one transaction: issues the BOM lines' items for quantity plus scrap from the component
        /// location (first expiring, unlocked stock; optionally of one logistic unit, batch and quality
        /// status), receives the quantity of the item on the location on the given logistic unit or a
        /// new one, and locks that unit. Too little stock throws.
        /// </summary>
        public InventoryItemInfo ProduceAndLock(int productionOrderDocEntry, double quantity, double scrapQuantity, string componentLocationCode,
            int? componentLogisticUnitIdentKey, string componentBatchNumber, string itemCode, string locationCode, int? logisticUnitIdentKey,
            GeneratedBatchAndBestBeforeDateInfo batchInfo, string qualityStatusCode, string companyPrefix, string componentQualityStatusCode)
        {
            return Connection.InvokeMethodInTransactionWithRetries((conn, parameters) =>
            {
                var taken = new List<InventoryItemInfo>();
                using (ISboRecordset bom = SboRecordsetHelper.RunQuery(s_log, BomLinesQuery, Connection, productionOrderDocEntry))
                {
                    for (; !bom.EoF; bom.MoveNext())
                    {
                        string component = bom.GetTypedValue<string>("ItemCode");
                        double needed = bom.GetTypedValue<double>("BaseQty") * (quantity + scrapQuantity);
                        double missing = needed;
                        using (ISboRecordset stock = SboRecordsetHelper.RunQuery(s_log,
                            "SELECT [LogUnitIdentKey], [BatchNumber], [QualityStatusCode], [Quantity] FROM [TORDENIA_INVE] WHERE " + FreeStockCondition +
                            " AND (@p2 IS NULL OR [LogUnitIdentKey] = @p2) AND (@p3 IS NULL OR [BatchNumber] = @p3) AND (@p4 IS NULL OR [QualityStatusCode] = @p4)" +
                            " ORDER BY [BestBeforeDate] IS NULL, [BestBeforeDate], [InternalKey]",
                            Connection, component, componentLocationCode, componentLogisticUnitIdentKey, componentBatchNumber, componentQualityStatusCode))
                        {
                            for (; !stock.EoF && missing > 0.000001; stock.MoveNext())
                            {
                                double part = Math.Min(missing, stock.GetTypedValue<double>("Quantity"));
                                taken.Add(new InventoryItemInfo
                                {
                                    ItemCode = component,
                                    LocationCode = componentLocationCode,
                                    LogisticUnitIdentKey = stock.GetTypedValue<int?>("LogUnitIdentKey"),
                                    BatchNumber = stock.GetTypedValue<string>("BatchNumber"),
                                    QualityStatusCode = stock.GetTypedValue<string>("QualityStatusCode"),
                                    Quantity = part
                                });
                                missing -= part;
                            }
                        }
                        if (missing > 0.000001)
                        {
                            throw new FensanixException(FensanixErrors.NotEnoughStockToPerformIssue(s_log, component, componentLocationCode, needed, needed - missing));
                        }
                    }
                }
                if (taken.Count > 0) AddIssueDocument(productionOrderDocEntry, taken);

                string sscc;
                int unitKey;
                if (logisticUnitIdentKey.HasValue)
                {
                    unitKey = logisticUnitIdentKey.Value;
                    sscc = Convert.ToString(Connection.ExecuteScalar("SELECT [SSCC] FROM [TORDENIA_LUID] WHERE [InternalKey] = @p0", unitKey));
                }
                else
                {
                    unitKey = new TordeniaLogisticUnitIDProvider(Connection).GenerateNewLogisticUnitSSCC(companyPrefix, out sscc);
                }
                var produced = new InventoryItemInfo
                {
                    ItemCode = itemCode,
                    LocationCode = locationCode,
                    LogisticUnitIdentKey = unitKey,
                    SSCC = sscc,
                    BatchNumber = batchInfo == null ? null : batchInfo.BatchNumber,
                    SecondBatchNumber = batchInfo == null ? null : batchInfo.BatchNumber2,
                    BestBeforeDate = batchInfo == null ? null : batchInfo.BestBeforeDate,
                    QualityStatusCode = qualityStatusCode ?? "OK",
                    Quantity = quantity
                };
                AddReceiptDocument(productionOrderDocEntry, produced);
                Connection.ExecuteNonQuery("UPDATE [TORDENIA_LUID] SET [Locked] = 'Y' WHERE [InternalKey] = @p0", unitKey);
                s_log.InfoFormat("Production order {0}: produced {1} of '{2}' on location {3}, logistic unit {4} (SSCC {5}), locked", productionOrderDocEntry, quantity, itemCode, locationCode, unitKey, sscc);
                return produced;
            });
        }
    }
}
