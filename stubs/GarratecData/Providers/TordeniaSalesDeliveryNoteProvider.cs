// Stand-in for the warehouse add-on: deliveries (ODLN/DLN1) of picked stock (TORDENIA_PLHE/TORDENIA_PLLI).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data.DataObjects;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public class TordeniaSalesDeliveryNoteProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaSalesDeliveryNoteProvider));

        public TordeniaSalesDeliveryNoteProvider(SboConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// Delivers the open lines of the pick lists, one delivery per customer dated docDate (or
        /// now): each line's stock is taken off its location (and logistic unit), and the pick lists
        /// are marked shipped. Too little stock for a line throws.
        /// </summary>
        public void ShipAllItemsForPickList(Collection<int> pickListEntries, Dictionary<string, object> userFields, DateTime? docDate)
        {
            var deliveries = new Dictionary<string, int>();
            foreach (int pickList in pickListEntries)
            {
                string cardCode = Convert.ToString(Connection.ExecuteScalar("SELECT [CardCode] FROM [TORDENIA_PLHE] WHERE [DocEntry] = @p0", pickList));
                int delivery;
                if (!deliveries.TryGetValue(cardCode, out delivery))
                {
                    delivery = Convert.ToInt32(Connection.ExecuteScalar("INSERT INTO [ODLN] ([CardCode], [DocDate]) VALUES (@p0, @p1); SELECT LAST_INSERT_ID()", cardCode, docDate ?? DateTime.Now));
                    deliveries.Add(cardCode, delivery);
                }

                using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log,
                    "SELECT [LineNum], [ItemCode], [Quantity], [StorageLocation], [LogUnitIdentKey], [BatchNumber] FROM [TORDENIA_PLLI] WHERE [DocEntry] = @p0 AND [LineStatus] = 'O' ORDER BY [LineNum]", Connection, pickList))
                {
                    for (; !rs.EoF; rs.MoveNext())
                    {
                        var line = new InventoryItemInfo
                        {
                            Quantity = rs.GetTypedValue<double>("Quantity"),
                            LocationCode = rs.GetTypedValue<string>("StorageLocation"),
                            LogisticUnitIdentKey = rs.GetTypedValue<int?>("LogUnitIdentKey"),
                            ItemCode = rs.GetTypedValue<string>("ItemCode"),
                            BatchNumber = rs.GetTypedValue<string>("BatchNumber")
                        };
                        TordeniaInventoryProvider.TakeStock(Connection, line, false, "deliver");

                        Connection.ExecuteNonQuery("INSERT INTO [DLN1] ([DocEntry], [LineNum], [BaseEntry], [BaseLine], [ItemCode], [Quantity], [StorageLocation], [LogUnitIdentKey], [BatchNumber])" +
                            " SELECT @p5, COUNT(*), @p6, @p7, @p3, @p0, @p1, @p2, @p4 FROM [DLN1] WHERE [DocEntry] = @p5",
                            line.Quantity, line.LocationCode, line.LogisticUnitIdentKey, line.ItemCode, line.BatchNumber, delivery, pickList, rs.GetTypedValue<int>("LineNum"));
                    }
                }
                Connection.ExecuteNonQuery("UPDATE [TORDENIA_PLLI] SET [LineStatus] = 'C' WHERE [DocEntry] = @p0", pickList);
                Connection.ExecuteNonQuery("UPDATE [TORDENIA_PLHE] SET [PickListStatus] = 'S', [DocStatus] = 'C' WHERE [DocEntry] = @p0", pickList);
            }
            TordeniaInventoryProvider.RemoveEmptyStock(Connection);
        }
    }
}
