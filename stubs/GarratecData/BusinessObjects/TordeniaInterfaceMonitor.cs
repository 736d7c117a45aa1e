// Stand-in for the warehouse add-on: a row of the interface monitor (TORDENIA_IMON).
namespace Fensanix.Sbo.Garratec.Data.BusinessObjects
{
    public class TordeniaInterfaceMonitor
    {
        public int DocEntry { get; set; }
        public string FileName { get; set; }
    }
}
