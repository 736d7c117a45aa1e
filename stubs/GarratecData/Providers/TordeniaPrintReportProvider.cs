// Stand-in for the warehouse add-on: prints the reports set up for an event (TORDENIA_PREP). The
// printer is a device: this logs what it would print.
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public class TordeniaPrintReportProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaPrintReportProvider));

        public TordeniaPrintReportProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// Prints each report set up for the event on the production line (or on every line) for the
        /// logistic unit, on the given printer or else the report's own; printed tells whether any was.
        /// </summary>
        public void PrintReportsForEvent(TordeniaPrintReportEventType eventType, string productionLineCode, string printerName, int logisticUnitIdentKey, out bool printed)
        {
            printed = false;
            string sscc = System.Convert.ToString(Connection.ExecuteScalar("SELECT [SSCC] FROM [TORDENIA_LUID] WHERE [InternalKey] = @p0", logisticUnitIdentKey));
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log, "SELECT [ReportCode], [PrinterName] FROM [TORDENIA_PREP] WHERE [EventType] = @p0 AND ([ProductionLineCode] IS NULL OR [ProductionLineCode] = @p1) ORDER BY [Code]",
                Connection, eventType.ToString(), productionLineCode))
            {
                for (; !rs.EoF; rs.MoveNext())
                {
                    s_log.InfoFormat("Printing report '{0}' on printer '{1}': production line {2}, logistic unit {3}, SSCC {4}",
                        rs.GetTypedValue<string>("ReportCode"), printerName ?? rs.GetTypedValue<string>("PrinterName"), productionLineCode, logisticUnitIdentKey, sscc);
                    printed = true;
                }
            }
            if (!printed) s_log.InfoFormat("No report is set up for event {0} on production line {1}", eventType, productionLineCode);
        }
    }
}
