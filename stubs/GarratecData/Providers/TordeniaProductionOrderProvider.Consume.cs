// Stand-in for the warehouse add-on: issuing stock to a production order and receiving its output.
using System;
using System.Collections.Generic;
using System.Globalization;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Sbo.Garratec.Data.DataObjects;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public partial class TordeniaProductionOrderProvider
    {
        /// <summary>
        /// The documents a consumption made.
        /// </summary>
        public class CreatedIssues
        {
            public int? IssueUsedMaterialDocEntry { get; set; }
        }

        /// <summary>
        /// Posts one issue for production of the given stock (used and wasted) on the order.
        /// </summary>
        public CreatedIssues Consume(int docEntry, List<ConsumeItemInfo> items)
        {
            var stockTaken = new List<InventoryItemInfo>();
            foreach (ConsumeItemInfo item in items)
            {
                stockTaken.Add(new InventoryItemInfo
                {
                    ItemCode = item.ItemCode,
                    ItemDescription = item.ItemDescription,
                    LocationCode = item.LocationCode,
                    LogisticUnitIdentKey = item.LogisticUnitIdentKey,
                    SSCC = item.SSCC,
                    BatchNumber = item.BatchNumber1,
                    SecondBatchNumber = item.BatchNumber2,
                    BestBeforeDate = item.BestBeforeDate,
                    QualityStatusCode = item.QualityStatusCode,
                    Quantity = item.QuantityUsed + item.QuantityWaste
                });
            }
            return new CreatedIssues { IssueUsedMaterialDocEntry = stockTaken.Count == 0 ? (int?)null : AddIssueDocument(docEntry, stockTaken) };
        }

        /// <summary>
        /// Posts a receipt from production of the order's item on the location (and logistic unit),
        /// with the batch and best before date of the info; returns the receipt's DocEntry. When
        /// asked, the order must be released and its item a stock item.
        /// </summary>
        public int ProduceExtended(int docEntry, double quantity, string locationCode, int? logisticUnitIdentKey, string sscc, string qualityStatusCode,
            bool checkOrderIsReleased, bool checkItemIsStockItem, DateTime? productionDate, string remarks, GeneratedBatchAndBestBeforeDateInfo batchInfo,
            string printerName, int? reportKey, string userCode, string reference)
        {
            string itemCode;
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log,
                "SELECT [O].[ItemCode], [O].[Status], [I].[InvntItem] FROM [OWOR] [O] INNER JOIN [OITM] [I] ON [I].[ItemCode] = [O].[ItemCode] WHERE [O].[DocEntry] = @p0", Connection, docEntry))
            {
                if (rs.EoF) throw new FensanixException(string.Format("The production order {0} is not known.", docEntry));
                if (checkOrderIsReleased && rs.GetTypedValue<string>("Status") != "R") throw new FensanixException(string.Format("The production order {0} is not released.", docEntry));
                if (checkItemIsStockItem && rs.GetTypedValue<string>("InvntItem") != "Y") throw new FensanixException(string.Format("The item of production order {0} is no stock item.", docEntry));
                itemCode = rs.GetTypedValue<string>("ItemCode");
            }
            return AddReceiptDocument(docEntry, new InventoryItemInfo
            {
                ItemCode = itemCode,
                LocationCode = locationCode,
                LogisticUnitIdentKey = logisticUnitIdentKey,
                BatchNumber = batchInfo == null ? null : batchInfo.BatchNumber,
                SecondBatchNumber = batchInfo == null ? null : batchInfo.BatchNumber2,
                BestBeforeDate = batchInfo == null ? null : batchInfo.BestBeforeDate,
                QualityStatusCode = qualityStatusCode,
                Quantity = quantity
            });
        }

        /// <summary>
        /// The batch and best before date set on the order; without a batch there, the order's
        /// number is the batch.
        /// </summary>
        public GeneratedBatchAndBestBeforeDateInfo GetBatchAndBestBeforeDate(int docEntry)
        {
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log, "SELECT [DocNum], [U_TORDENIA_BTCH], [U_TORDENIA_BBDT] FROM [OWOR] WHERE [DocEntry] = @p0", Connection, docEntry))
            {
                if (rs.EoF) throw new FensanixException(string.Format("The production order {0} is not known.", docEntry));
                string batch = rs.GetTypedValue<string>("U_TORDENIA_BTCH");
                return new GeneratedBatchAndBestBeforeDateInfo
                {
                    BatchNumber = string.IsNullOrEmpty(batch) ? rs.GetTypedValue<int>("DocNum").ToString(CultureInfo.InvariantCulture) : batch,
                    BestBeforeDate = rs.GetTypedValue<DateTime?>("U_TORDENIA_BBDT")
                };
            }
        }
    }
}
