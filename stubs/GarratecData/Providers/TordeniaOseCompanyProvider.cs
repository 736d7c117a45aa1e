// Stand-in for the warehouse add-on: company settings of the production lines (TORDENIA_CONF).
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public class TordeniaOseCompanyProvider : SboProvider
    {
        /// <summary>
        /// Configuration code of the setting: Y when all logistic carriers of a production line are
        /// kept on its production location.
        /// </summary>
        public const string CODE_ONE_LOCATION = "OSE_1LOC";

        public TordeniaOseCompanyProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The setting OSE_1LOC (missing is N); the location is the line's production location, where
        /// production takes its stock from. An unknown line throws.
        /// </summary>
        public bool AreAllLogisticCarriersStoredOnOneStorageLocation(string productionLineCode, out string storageLocationCode)
        {
            storageLocationCode = new TordeniaOseProductionLineProvider(Connection).GetBO(productionLineCode).ProductionLocationCode;
            return new TordeniaConfigProvider(Connection).IsSettingOn(CODE_ONE_LOCATION);
        }
    }
}
