// Stand-in for the warehouse add-on: item settings (OITM).
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data.DataObjects;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public class TordeniaItemAllConnectionsProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaItemAllConnectionsProvider));

        public TordeniaItemAllConnectionsProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// Whether the item is managed by batch (ManBtchNum) and best before date (U_TORDENIA_BBD);
        /// null for an unknown item.
        /// </summary>
        public TordeniaItemInfo GetItemInfo(string itemCode)
        {
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log, "SELECT [ItemCode], [ManBtchNum], [U_TORDENIA_BBD] FROM [OITM] WHERE [ItemCode] = @p0", Connection, itemCode))
            {
                if (rs.EoF) return null;
                return new TordeniaItemInfo
                {
                    ItemCode = rs.GetTypedValue<string>("ItemCode"),
                    HasBatchnumber = rs.GetTypedValue<string>("ManBtchNum") == "Y",
                    HasBestBeforeDate = rs.GetTypedValue<string>("U_TORDENIA_BBD") == "Y"
                };
            }
        }
    }
}
