// Stand-in for the warehouse add-on: the rows of a free stock search, read one after another.
using System;
using Fensanix.Foundation.Data.Sbo.Utilities;

namespace Fensanix.Sbo.Garratec.Data.ViewObjects
{
    public class TordeniaGetFreeStockDetailView : IDisposable
    {
        private ISboRecordset m_rows;

        internal void Load(ISboRecordset rows)
        {
            m_rows = rows;
        }

        public bool EoF
        {
            get { return m_rows.EoF; }
        }

        public void MoveFirst()
        {
            m_rows.MoveFirst();
        }

        public void MoveNext()
        {
            m_rows.MoveNext();
        }

        public string TordeniaWarehouseCode { get { return m_rows.GetTypedValue<string>("WarehouseCode"); } }
        public string StorageLocation { get { return m_rows.GetTypedValue<string>("StorageLocation"); } }
        public int? LogUnitIdentKey { get { return m_rows.GetTypedValue<int?>("LogUnitIdentKey"); } }
        public string SSCC { get { return m_rows.GetTypedValue<string>("SSCC"); } }
        public string ItemCode { get { return m_rows.GetTypedValue<string>("ItemCode"); } }

        /// <summary>
        /// The stock row the batch and dates belong to.
        /// </summary>
        public int ItemTransactionalInfoKey { get { return m_rows.GetTypedValue<int>("InternalKey"); } }
        public string BatchNumber { get { return m_rows.GetTypedValue<string>("BatchNumber"); } }
        public string BatchNumber2 { get { return m_rows.GetTypedValue<string>("BatchNumber2"); } }
        public DateTime? BestBeforeDate { get { return m_rows.GetTypedValue<DateTime?>("BestBeforeDate"); } }
        public string QualityStatusCode { get { return m_rows.GetTypedValue<string>("QualityStatusCode"); } }
        public double Quantity { get { return m_rows.GetTypedValue<double>("Quantity"); } }

        public void Dispose()
        {
            if (m_rows != null) m_rows.Dispose();
        }
    }
}
