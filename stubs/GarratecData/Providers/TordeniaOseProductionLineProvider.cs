// Stand-in for the warehouse add-on: production lines (TORDENIA_OSPL).
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public partial class TordeniaOseProductionLineProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaOseProductionLineProvider));

        public TordeniaOseProductionLineProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The production line with the code; an unknown line throws.
        /// </summary>
        public TordeniaOseProductionLine GetBO(string code)
        {
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log, "SELECT [Code], [InputLocationCode], [ProductionLocationCode], [OutputLocationCode] FROM [TORDENIA_OSPL] WHERE [Code] = @p0", Connection, code))
            {
                if (rs.EoF) throw new FensanixException(string.Format("The production line '{0}' is not known.", code));
                return new TordeniaOseProductionLine
                {
                    Code = rs.GetTypedValue<string>("Code"),
                    InputLocationCode = rs.GetTypedValue<string>("InputLocationCode"),
                    ProductionLocationCode = rs.GetTypedValue<string>("ProductionLocationCode"),
                    OutputLocationCode = rs.GetTypedValue<string>("OutputLocationCode")
                };
            }
        }
    }
}
