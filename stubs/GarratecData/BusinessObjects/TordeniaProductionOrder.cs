// Stand-in for the warehouse add-on: a production order (OWOR) as the add-on sees it.
using System;

namespace Fensanix.Sbo.Garratec.Data.BusinessObjects
{
    public class TordeniaProductionOrder : IDisposable
    {
        public int DocEntry { get; set; }
        public int DocNum { get; set; }
        public string ItemCode { get; set; }
        public string ProductionLineCode { get; set; }

        public void Dispose()
        {
        }
    }
}
