// Stand-in for the warehouse add-on: a quantity of an item on a location (and logistic unit).
using System;

namespace Fensanix.Sbo.Garratec.Data.DataObjects
{
    public class InventoryItemInfo
    {
        public string ItemCode { get; set; }
        public string ItemDescription { get; set; }
        public string LocationCode { get; set; }
        public int? LogisticUnitIdentKey { get; set; }
        public string SSCC { get; set; }
        public string BatchNumber { get; set; }
        public string SecondBatchNumber { get; set; }
        public DateTime? BestBeforeDate { get; set; }
        public string QualityStatusCode { get; set; }
        public double Quantity { get; set; }
    }
}
