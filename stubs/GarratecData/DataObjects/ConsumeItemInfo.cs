// Stand-in for the warehouse add-on: stock to be issued to a production order.
using System;

namespace Fensanix.Sbo.Garratec.Data.DataObjects
{
    public class ConsumeItemInfo
    {
        public string ItemCode { get; set; }
        public string ItemDescription { get; set; }
        public string LocationCode { get; set; }
        public int? LogisticUnitIdentKey { get; set; }
        public string SSCC { get; set; }
        public string BatchNumber1 { get; set; }
        public string BatchNumber2 { get; set; }
        public DateTime? BestBeforeDate { get; set; }
        public string QualityStatusCode { get; set; }
        public double QuantityUsed { get; set; }
        public double QuantityWaste { get; set; }
    }
}
