// Stand-in for the warehouse add-on: quality statuses of stock (TORDENIA_QUST).
using System.Collections.ObjectModel;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public class TordeniaQualityStatusProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaQualityStatusProvider));

        public TordeniaQualityStatusProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The codes of the quality statuses whose stock may go into production.
        /// </summary>
        public Collection<string> GetQualityStatusesCanBeUsedForProductionAsCollection()
        {
            var codes = new Collection<string>();
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log, "SELECT [Code] FROM [TORDENIA_QUST] WHERE [CanBeUsedForProduction] = 'Y'", Connection))
            {
                for (; !rs.EoF; rs.MoveNext())
                {
                    codes.Add(rs.GetTypedValue<string>("Code"));
                }
            }
            return codes;
        }
    }
}
