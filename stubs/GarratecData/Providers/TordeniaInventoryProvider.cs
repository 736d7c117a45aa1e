// Stand-in for the warehouse add-on: the free stock (TORDENIA_INVE) with the SSCC of its logistic unit (TORDENIA_LUID).
using System.Collections.Generic;
using System.Text;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data.DataObjects;
using Fensanix.Sbo.Garratec.Data.SearchObjects;
using Fensanix.Sbo.Garratec.Data.ViewObjects;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public class TordeniaInventoryProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaInventoryProvider));

        public TordeniaInventoryProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// Takes the quantity off one stock row of the item with the same location, logistic unit,
        /// batch (and quality status when asked); when no row holds enough it throws, naming what
        /// the stock was for ("issue", "deliver").
        /// </summary>
        internal static void TakeStock(TordeniaDbConnection conn, InventoryItemInfo stock, bool matchQualityStatus, string purpose)
        {
            int changed = conn.ExecuteNonQuery(
                "UPDATE [TORDENIA_INVE] SET [Quantity] = [Quantity] - @p0 WHERE [StorageLocation] = @p1 AND [LogUnitIdentKey] <=> @p2 AND [ItemCode] = @p3" +
                " AND [BatchNumber] <=> @p4 AND (@p6 = 0 OR [QualityStatusCode] = @p5) AND [Quantity] >= @p0 - 0.000001 LIMIT 1",
                stock.Quantity, stock.LocationCode, stock.LogisticUnitIdentKey, stock.ItemCode, stock.BatchNumber, stock.QualityStatusCode, matchQualityStatus);
            if (changed == 0) throw new FensanixException(string.Format("There is not {0} of '{1}' on location '{2}' to {3}.", stock.Quantity, stock.ItemCode, stock.LocationCode, purpose));
        }

        /// <summary>
        /// Drops the stock rows that were taken down to nothing.
        /// </summary>
        internal static void RemoveEmptyStock(TordeniaDbConnection conn)
        {
            conn.ExecuteNonQuery("DELETE FROM [TORDENIA_INVE] WHERE [Quantity] <= 0.000001");
        }

        /// <summary>
        /// The free stock of the item (not on a locked logistic unit), a row per stock row, first
        /// expiring first: the stock rows are at the finest grouping level already.
        /// </summary>
        public T GetFreeStock<T>(GetFreeStockParams searchParams) where T : TordeniaGetFreeStockDetailView, new()
        {
            var values = new List<object> { searchParams.ItemCode };
            var sql = new StringBuilder(
                "SELECT [I].[InternalKey], [I].[WarehouseCode], [I].[StorageLocation], [I].[LogUnitIdentKey], [L].[SSCC], [I].[ItemCode], [I].[BatchNumber]," +
                " [I].[BatchNumber2], [I].[BestBeforeDate], [I].[QualityStatusCode], [I].[Quantity] FROM [TORDENIA_INVE] [I]" +
                " LEFT JOIN [TORDENIA_LUID] [L] ON [L].[InternalKey] = [I].[LogUnitIdentKey] LEFT JOIN [TORDENIA_OSLO] [O] ON [O].[Code] = [I].[StorageLocation]" +
                " WHERE [I].[ItemCode] = @p0 AND [I].[Quantity] > 0 AND COALESCE([L].[Locked], 'N') = 'N'");
            if (searchParams.ExcludeLostAndFound) sql.Append(" AND COALESCE([O].[LostAndFound], 'N') = 'N'");
            if (searchParams.QualityStatusCodes != null)
            {
                sql.Append(" AND [I].[QualityStatusCode] IN (NULL");
                foreach (string code in searchParams.QualityStatusCodes)
                {
                    sql.Append(", @p").Append(values.Count);
                    values.Add(code);
                }
                sql.Append(")");
            }
            sql.Append(" ORDER BY CASE WHEN [I].[BestBeforeDate] IS NULL THEN 1 ELSE 0 END, [I].[BestBeforeDate], [I].[StorageLocation], [I].[LogUnitIdentKey], [I].[BatchNumber], [I].[QualityStatusCode]");

            var view = new T();
            view.Load(SboRecordsetHelper.RunQuery(s_log, sql.ToString(), Connection, values.ToArray()));
            return view;
        }
    }
}
