// Stand-in for the warehouse add-on: a configuration value (TORDENIA_CONF).
namespace Fensanix.Sbo.Garratec.Data.BusinessObjects
{
    public class TordeniaConfig
    {
        public string Code { get; set; }
        public string ConfigValue { get; set; }
        public string ConvertorCode { get; set; }
    }
}
