/*
 * Imports production receipts through the Tordenia providers, once at start and then each time a
 * matching semaphore file is created in a configured folder. StartActions opens a connection, runs
 * the first import, reads the folder path from configuration and arms a FileSystemWatcher. Each
 * Created event then opens its own connection and imports again. The static fields are shared by
 * every instance in the process, and a lock keeps event-driven imports from running at the same
 * time.
 */
using System;
using System.IO;
using System.Threading;
using Fensanix.Foundation.Convertors;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Utilities;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;
using Fensanix.Sbo.Garratec.Data.Providers;

using System.Reflection;

namespace Fensanix.Sbo.Garratec.PriteDor.PalletRobot
{
    public class PerformPalletRobotTasks
    {
        /// <summary>
        /// Instance for logging.
        /// </summary>
        private static readonly ILog s_log = LogProvider.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set only while an event import runs, and cleared in finally so an exception never leaves
        /// it set.
        /// </summary>
        private static bool m_isLocked = false;
        private static object m_useForLocking = new object();

        /// <summary>
        /// The folder watcher, kept for as long as the process runs.
        /// </summary>
        private static FileSystemWatcher m_watcher;

        public PerformPalletRobotTasks()
        {

        }
        /// <summary>
        /// Relies on the connection source that Main sets on TordeniaDbConnectionMgr.GI before
        /// either the service or the console run starts.
        /// </summary>
        public void StartActions()
        {
            try
            {
                using (var sboConnection = TordeniaDbConnectionMgr.GI.GetOpenSboConnection())
                {
                    var tordeniaProductionReceiptProvider = new TordeniaProductionReceiptProvider(sboConnection);
                    tordeniaProductionReceiptProvider.ImportProductionReceipt();

                    var tordeniaConfigProvider = new TordeniaConfigProvider(sboConnection);
                    // The folder comes from a config record: its ConvertorCode picks the convertor
                    // that turns ConfigValue into the path string.
                    TordeniaConfig inputPathConfig = tordeniaConfigProvider.GetBO("IM_I_PTH");
                    var convertorProvider = new TordeniaConvertorProvider(sboConnection);
                    IConvertor convertor = convertorProvider.GetConvertor(inputPathConfig.ConvertorCode);
                    string pathName = Convert.ToString(convertor.ConvertStringToObject(inputPathConfig.ConfigValue));

                    FileSystemWatcher watcher = new FileSystemWatcher();
                    watcher.Path = pathName;
                    watcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite
                            | NotifyFilters.FileName | NotifyFilters.DirectoryName;
                    // Only Created events for names such as OF_IN001.SEM trigger an import; other
                    // files in the folder are ignored.
                    watcher.Filter = "OF_IN*.SEM";
                    watcher.Created += new FileSystemEventHandler(OnFileCreatedChanged);
                    watcher.EnableRaisingEvents = true;
                    // Kept in a field, so the watcher is not collected once this method returns.
                    m_watcher = watcher;
                }
            }
            catch (Exception ex)
            {
                // Errors here, including an invalid folder path, are logged and passed on, so a
                // robot that cannot watch its folder does not run on as if it did.
                s_log.Error("Error importing production issue", ex);
                throw;
            }
        }

        private static void OnFileCreatedChanged(object source, FileSystemEventArgs e)
        {
            try
            {
                // A second event arriving mid-import blocks here until the running import,
                // including its one-second pause, has finished.
                lock (m_useForLocking)
                {
                    if (m_isLocked)
                        return;

                    m_isLocked = true;

                    try
                    {
                        Thread.Sleep(1000);

                        using (var sboConnection = TordeniaDbConnectionMgr.GI.GetOpenSboConnection())
                        {
                            var tordeniaProductionReceiptProvider = new TordeniaProductionReceiptProvider(sboConnection);
                            tordeniaProductionReceiptProvider.ImportProductionReceipt();
                        }
                    }
                    finally
                    {
                        m_isLocked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, since this runs on a watcher thread where an
                // unhandled exception would end the process and stop later imports.
                s_log.Error("Error importing production receipt", ex);
            }
        }
    }
}
