// Stand-in for the warehouse add-on: what the add-on tracks for an item (OITM).
namespace Fensanix.Sbo.Garratec.Data.DataObjects
{
    public class TordeniaItemInfo
    {
        public string ItemCode { get; set; }
        public bool HasBatchnumber { get; set; }
        public bool HasBestBeforeDate { get; set; }
    }
}
