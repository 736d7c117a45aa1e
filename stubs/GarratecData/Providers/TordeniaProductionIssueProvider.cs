// Stand-in for the warehouse add-on: the interface monitor's production issue import (ISBOPRDI) and its rows (TORDENIA_IMON).
using System;
using System.Collections.Generic;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;
using Fensanix.Sbo.Garratec.Data.Extensions.Interfacing;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public class TordeniaProductionIssueProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaProductionIssueProvider));

        public TordeniaProductionIssueProvider(SboConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// Runs the registered production issue interface as the interface monitor does: without
        /// an entry it looks for new work, with the entry of a monitor row it does that job again.
        /// Returns the monitor rows the jobs wrote.
        /// </summary>
        public List<int> ImportProductionIssue(int? intfLogDocEntry)
        {
            var issueInterface = TordeniaExtensionLoader.Create<ISboProductionIssueInterface>(Connection, "ISBOPRDI");
            var state = new ImportState(Connection, intfLogDocEntry);
            string[] files = { null };
            if (!issueInterface.CustomFileProcessing)
            {
                var parameters = new TordeniaParameterValueProvider(Connection).GetParameterValuesAsDictionary("ISBOPRDI", true, true);
                files = issueInterface.GetFiles(TordeniaParameterValueProvider.GetParameterValue<string>(parameters, "IM_I_PTH"));
            }

            foreach (string file in files)
            {
                issueInterface.ImportProductionIssue(file, SboConnection, state);
            }
            return state.Entries;
        }

        /// <summary>
        /// What the interface reports goes into the monitor: a row per job, or the resubmitted
        /// job's row again.
        /// </summary>
        public class ImportState : ISboProductionIssueInterfaceImportState
        {
            private readonly TordeniaDbConnection m_conn;
            private int m_current;

            public ImportState(TordeniaDbConnection conn, int? intfLogDocEntry)
            {
                m_conn = conn;
                IntfLogDocEntry = intfLogDocEntry;
                Entries = new List<int>();
                if (!intfLogDocEntry.HasValue) return;

                using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log, "SELECT [FileName] FROM [TORDENIA_IMON] WHERE [DocEntry] = @p0", conn, intfLogDocEntry.Value))
                {
                    if (rs.EoF) throw new FensanixException(string.Format("The interface monitor entry {0} is not known.", intfLogDocEntry));
                    IntfMon = new TordeniaInterfaceMonitor { DocEntry = intfLogDocEntry.Value, FileName = rs.GetTypedValue<string>("FileName") };
                }
            }

            /// <summary>
            /// The monitor row of a resubmitted job; null when looking for new work.
            /// </summary>
            public int? IntfLogDocEntry { get; private set; }

            public TordeniaInterfaceMonitor IntfMon { get; private set; }

            public List<int> Entries { get; private set; }

            public void StartProcessing(string fileName)
            {
                if (IntfLogDocEntry.HasValue)
                {
                    m_current = IntfLogDocEntry.Value;
                    m_conn.ExecuteNonQuery("UPDATE [TORDENIA_IMON] SET [FileName] = COALESCE(@p1, [FileName]), [ProcessType] = NULL, [Message] = NULL, [ResultDocEntry] = NULL," +
                        " [StartTime] = @p2, [EndTime] = NULL WHERE [DocEntry] = @p0", m_current, fileName, DateTime.Now);
                }
                else
                {
                    m_current = Convert.ToInt32(m_conn.ExecuteScalar("INSERT INTO [TORDENIA_IMON] ([FileName], [StartTime]) VALUES (@p0, @p1); SELECT LAST_INSERT_ID()", fileName, DateTime.Now));
                }
                Entries.Add(m_current);
            }

            public void StopProcessing(TordeniaInterfaceMonitorProcessType processType, string message, int? docEntry)
            {
                m_conn.ExecuteNonQuery("UPDATE [TORDENIA_IMON] SET [ProcessType] = @p1, [Message] = @p2, [ResultDocEntry] = @p3, [EndTime] = @p4 WHERE [DocEntry] = @p0",
                    m_current, processType.ToString(), message, docEntry, DateTime.Now);
            }
        }
    }
}
