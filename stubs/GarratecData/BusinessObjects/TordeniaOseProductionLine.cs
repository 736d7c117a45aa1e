// Stand-in for the warehouse add-on: a production line (TORDENIA_OSPL) with its locations.
namespace Fensanix.Sbo.Garratec.Data.BusinessObjects
{
    public class TordeniaOseProductionLine
    {
        public string Code { get; set; }
        public string InputLocationCode { get; set; }
        public string ProductionLocationCode { get; set; }
        public string OutputLocationCode { get; set; }
    }
}
