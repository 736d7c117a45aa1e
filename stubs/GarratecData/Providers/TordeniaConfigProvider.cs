// Stand-in for the warehouse add-on: reads configuration values (TORDENIA_CONF).
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public class TordeniaConfigProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaConfigProvider));

        public TordeniaConfigProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The configuration value with the code, or null.
        /// </summary>
        public TordeniaConfig GetBO(string code)
        {
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log, "SELECT [Code], [ConfigValue], [ConvertorCode] FROM [TORDENIA_CONF] WHERE [Code] = @p0", Connection, code))
            {
                if (rs.EoF) return null;
                return new TordeniaConfig
                {
                    Code = rs.GetTypedValue<string>("Code"),
                    ConfigValue = rs.GetTypedValue<string>("ConfigValue"),
                    ConvertorCode = rs.GetTypedValue<string>("ConvertorCode")
                };
            }
        }

        /// <summary>
        /// True when the setting with the code is Y; a missing setting is off.
        /// </summary>
        public bool IsSettingOn(string code)
        {
            TordeniaConfig config = GetBO(code);
            return config != null && config.ConfigValue == "Y";
        }
    }
}
