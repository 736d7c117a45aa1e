// Stand-in for the warehouse add-on: moving stock to a production line (TORDENIA_INVE).
using System;
using System.Collections.Generic;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public partial class TordeniaOseProductionLineProvider
    {
        /// <summary>
        /// Moves all stock of the items on the line's input location to its production location.
        /// When allowed, whole carriers (first expiring) from other locations follow until the line
        /// holds what the order still has to issue of the item (WOR1 PlannedQty less IssuedQty).
        /// </summary>
        public void MoveItemsFromInputToProductionLine(string productionLineCode, IEnumerable<string> itemCodes, bool allowToMoveFromRest, int productionOrderDocEntry)
        {
            TordeniaOseProductionLine line = GetBO(productionLineCode);
            foreach (string itemCode in itemCodes)
            {
                int moved = Connection.ExecuteNonQuery("UPDATE [TORDENIA_INVE] SET [StorageLocation] = @p1 WHERE [StorageLocation] = @p0 AND [ItemCode] = @p2",
                    line.InputLocationCode, line.ProductionLocationCode, itemCode);
                s_log.InfoFormat("Moved {0} stock row(s) of '{1}' from {2} to {3}", moved, itemCode, line.InputLocationCode, line.ProductionLocationCode);
                if (allowToMoveFromRest)
                {
                    MoveFromRest(line, itemCode, productionOrderDocEntry);
                }
            }
        }

        private void MoveFromRest(TordeniaOseProductionLine line, string itemCode, int productionOrderDocEntry)
        {
            double missing = Convert.ToDouble(Connection.ExecuteScalar(
                "SELECT COALESCE(SUM([PlannedQty] - [IssuedQty]), 0) - (SELECT COALESCE(SUM([Quantity]), 0) FROM [TORDENIA_INVE] WHERE [StorageLocation] = @p2 AND [ItemCode] = @p1)" +
                " FROM [WOR1] WHERE [DocEntry] = @p0 AND [ItemCode] = @p1", productionOrderDocEntry, itemCode, line.ProductionLocationCode));
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log,
                "SELECT [InternalKey], [StorageLocation], [Quantity] FROM [TORDENIA_INVE] WHERE [ItemCode] = @p0 AND [StorageLocation] NOT IN (@p1, @p2, @p3)" +
                " AND " + TordeniaLogisticUnitIDProvider.NotOnLockedUnitCondition +
                " ORDER BY [BestBeforeDate] IS NULL, [BestBeforeDate], [InternalKey]",
                Connection, itemCode, line.InputLocationCode, line.ProductionLocationCode, line.OutputLocationCode))
            {
                for (; !rs.EoF && missing > 0.000001; rs.MoveNext())
                {
                    Connection.ExecuteNonQuery("UPDATE [TORDENIA_INVE] SET [StorageLocation] = @p1 WHERE [InternalKey] = @p0", rs.GetTypedValue<int>("InternalKey"), line.ProductionLocationCode);
                    s_log.InfoFormat("Moved {0} of '{1}' from {2} to {3}", rs.GetTypedValue<double>("Quantity"), itemCode, rs.GetTypedValue<string>("StorageLocation"), line.ProductionLocationCode);
                    missing -= rs.GetTypedValue<double>("Quantity");
                }
            }
        }
    }
}
