// Stand-in for the warehouse add-on: production orders, the stock they take and what they produce.
using System;
using System.Collections.Generic;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;
using Fensanix.Sbo.Garratec.Data.DataObjects;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public partial class TordeniaProductionOrderProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaProductionOrderProvider));

        public TordeniaProductionOrderProvider(SboConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The production order with the DocEntry; an unknown order throws.
        /// </summary>
        public TordeniaProductionOrder GetBO(int docEntry)
        {
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log, "SELECT [DocEntry], [DocNum], [ItemCode], [U_TORDENIA_PLCD] FROM [OWOR] WHERE [DocEntry] = @p0", Connection, docEntry))
            {
                if (rs.EoF) throw new FensanixException(string.Format("The production order {0} is not known.", docEntry));
                return new TordeniaProductionOrder
                {
                    DocEntry = rs.GetTypedValue<int>("DocEntry"),
                    DocNum = rs.GetTypedValue<int>("DocNum"),
                    ItemCode = rs.GetTypedValue<string>("ItemCode"),
                    ProductionLineCode = rs.GetTypedValue<string>("U_TORDENIA_PLCD")
                };
            }
        }

        /// <summary>
        /// Posts an issue for production (OIGE/IGE1) of the given stock: each line is taken off its
        /// stock row (same location, logistic unit, item, batch and quality status) and counted as
        /// issued on the order's BOM line of the item. Too little stock on a row throws.
        /// </summary>
        internal int AddIssueDocument(int orderDocEntry, IEnumerable<InventoryItemInfo> stockTaken)
        {
            int docEntry = Convert.ToInt32(Connection.ExecuteScalar("INSERT INTO [OIGE] ([DocDate]) VALUES (@p0); SELECT LAST_INSERT_ID()", DateTime.Now));
            int lineNum = 0;
            foreach (InventoryItemInfo line in stockTaken)
            {
                TordeniaInventoryProvider.TakeStock(Connection, line, true, "issue");
                Connection.ExecuteNonQuery("INSERT INTO [IGE1] ([DocEntry], [LineNum], [BaseEntry], [ItemCode], [Quantity], [StorageLocation], [LogUnitIdentKey], [BatchNumber]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                    docEntry, lineNum++, orderDocEntry, line.ItemCode, line.Quantity, line.LocationCode, line.LogisticUnitIdentKey, line.BatchNumber);
                Connection.ExecuteNonQuery("UPDATE [WOR1] SET [IssuedQty] = [IssuedQty] + @p2 WHERE [DocEntry] = @p0 AND [ItemCode] = @p1 LIMIT 1", orderDocEntry, line.ItemCode, line.Quantity);
            }
            TordeniaInventoryProvider.RemoveEmptyStock(Connection);
            return docEntry;
        }

        /// <summary>
        /// Posts a receipt from production (OIGN/IGN1) of the order's item: the stock is added on
        /// the location (and logistic unit) and counted as completed on the order.
        /// </summary>
        internal int AddReceiptDocument(int orderDocEntry, InventoryItemInfo produced)
        {
            int docEntry = Convert.ToInt32(Connection.ExecuteScalar("INSERT INTO [OIGN] ([DocDate]) VALUES (@p0); SELECT LAST_INSERT_ID()", DateTime.Now));
            Connection.ExecuteNonQuery("INSERT INTO [IGN1] ([DocEntry], [LineNum], [BaseEntry], [ItemCode], [Quantity], [StorageLocation], [LogUnitIdentKey], [BatchNumber]) VALUES (@p0, 0, @p1, @p2, @p3, @p4, @p5, @p6)",
                docEntry, orderDocEntry, produced.ItemCode, produced.Quantity, produced.LocationCode, produced.LogisticUnitIdentKey, produced.BatchNumber);
            Connection.ExecuteNonQuery("INSERT INTO [TORDENIA_INVE] ([StorageLocation], [LogUnitIdentKey], [ItemCode], [BatchNumber], [BatchNumber2], [BestBeforeDate], [QualityStatusCode], [Quantity])" +
                " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                produced.LocationCode, produced.LogisticUnitIdentKey, produced.ItemCode, produced.BatchNumber, produced.SecondBatchNumber, produced.BestBeforeDate, produced.QualityStatusCode ?? "OK", produced.Quantity);
            Connection.ExecuteNonQuery("UPDATE [OWOR] SET [CmpltQty] = [CmpltQty] + @p1 WHERE [DocEntry] = @p0", orderDocEntry, produced.Quantity);
            return docEntry;
        }
    }
}
