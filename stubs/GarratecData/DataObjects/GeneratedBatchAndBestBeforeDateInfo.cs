// Stand-in for the warehouse add-on: the batch and best before date of produced stock.
using System;

namespace Fensanix.Sbo.Garratec.Data.DataObjects
{
    public class GeneratedBatchAndBestBeforeDateInfo
    {
        public string BatchNumber { get; set; }
        public string BatchNumber2 { get; set; }
        public DateTime? BestBeforeDate { get; set; }
    }
}
