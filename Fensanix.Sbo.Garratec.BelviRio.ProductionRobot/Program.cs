/*
 * Starts a production-receipt import robot, either as a Windows service or, with the console
 * switch, as an interactive console process. Main parses the switches, reads the named connection
 * string from configuration and hands it to TordeniaDbConnectionMgr before anything opens a
 * connection. In console mode it calls PerformProductionRobotTasks.StartActions, which imports
 * once and then watches a configured folder for new PRD_*.xml files. Each Created event runs
 * another import on its own connection, and a shared static flag lets only one import run at a
 * time.
 */
using System;
using System.IO;
using System.Reflection;

using Fensanix.Foundation.CommandLine;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Diagnostics;
using System.ServiceProcess;
using System.Configuration;
using System.Globalization;
using Fensanix.Foundation.Utilities;
using System.Threading;
using Fensanix.Sbo.Garratec.Data.Providers;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;

namespace Fensanix.Sbo.Garratec.BelviRio.ProductionRobot
{
    class Program
    {
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set only on the console path.
        /// </summary>
        private PerformProductionRobotTasks m_performProductionRobotTasks;

        static void Main(string[] args)
        {          
            s_log.Error("After main");
            try
            {
            // parse command line arguments
            CommandLineSettings arguments = new CommandLineSettings();                                           
            // On false, Main logs and returns, so no connection source is set and neither mode
            // starts.
            if (!Parser.ParseArgumentsWithUsageWithErrorMessage(args, arguments))
            {
                s_log.Error("There were errors when parsing the command line parameters of the application!");
                return;
            }
            
            // set SBO connection string
            string sConnectionString = ConfigurationManager.ConnectionStrings[arguments.ConnectionStringName].ConnectionString;
            // Must come before any GetOpenSboConnection call, because StartActions and the watcher
            // handler both open connections through this manager.
            TordeniaDbConnectionMgr.GI.SetConnectionSource(sConnectionString);

            // Without the console switch, ServiceBase.Run hands the process to the service control
            // manager and blocks until the service stops.
            if (!arguments.Console)
            {
                ServiceBase[] ServicesToRun;
                    ServicesToRun = new ServiceBase[] { new ProductionRobotService() };
                ServiceBase.Run(ServicesToRun);             
            }
            else
            {
                LogProvider.SetConsoleAppender("I");

                try
                {
                    Console.WriteLine();
                    Console.WriteLine("Starting service...");

                    Program p = new Program();
                    p.m_performProductionRobotTasks = new PerformProductionRobotTasks();
                    // StartActions logs its errors and passes them on, so a failed import or
                    // watcher setup in it shows the failure message below.
                    p.m_performProductionRobotTasks.StartActions();

                    Console.WriteLine("Press <Enter> to close, <Ctrl+C> to abort");
                    // Holds the main thread here while the watcher raises its events on
                    // thread-pool threads; pressing Enter lets Main return.
                    Console.ReadLine();
                    Console.WriteLine("Terminating...");
                }
                catch (Exception e)
                {
                    // Only StartActions failures land here, and the window stays open until Enter
                    // so the formatted message can be read.
                    s_log.Error(e);
                    Console.WriteLine(Environment.NewLine + "Failed to start service:");
                    Console.WriteLine(ExceptionHelper.Format(e, CultureInfo.InstalledUICulture));
                    Console.WriteLine(Environment.NewLine + "Press 'enter' to exit...");
                    Console.ReadLine();
                }
                }
            }
           catch (Exception ex)
            {
                // Catches failures outside the console block, such as a missing connection string
                // name, and logs them before rethrowing.
                s_log.Error(ex);
                throw ex;
            }
        }
    }

    /// <summary>
    /// Runs one import at start-up and then re-imports whenever a matching file is created in the
    /// configured input folder.
    /// </summary>
    public class PerformProductionRobotTasks
    {
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared across all instances and every watcher event; it is tested and set in one atomic
        /// step, so of two events arriving at once only one imports.
        /// </summary>
        static int m_isLocked = 0;

        /// <summary>
        /// The folder watcher, kept for as long as the process runs.
        /// </summary>
        private static FileSystemWatcher m_watcher;
        public PerformProductionRobotTasks()
        {
        }

        /// <summary>
        /// Imports pending receipts first, then reads the IM_I_PTH config entry, turns its value
        /// into a folder path through the entry's convertor and starts watching that folder; the
        /// connection is disposed when the using block ends, while the watcher keeps running.
        /// </summary>
        public void StartActions()
        {
            try
            {
                //Subscribe Actions

                using (SboConnection sboComp = TordeniaDbConnectionMgr.GI.GetOpenSboConnection())
                {
                    TordeniaProductionReceiptProvider sProv = new TordeniaProductionReceiptProvider(sboComp);
                    sProv.ImportProductionReceipt(null);

                    TordeniaConfigProvider configProvider = new TordeniaConfigProvider(sboComp);
                    TordeniaConfig config = configProvider.GetBO("IM_I_PTH");

           
                    TordeniaConvertorProvider convProv = new TordeniaConvertorProvider(sboComp);
                    var conv = convProv.GetConvertor(config.ConvertorCode);
                    string inputFolderPath = Convert.ToString(conv.ConvertStringToObject(config.ConfigValue));

                    FileSystemWatcher watcher = new FileSystemWatcher();
                    watcher.Path = inputFolderPath;
                    // Only Created is subscribed, so the LastWrite and LastAccess flags raise no
                    // handled events, and a file renamed to a matching name raises Renamed rather
                    // than Created.
                    watcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite
                            | NotifyFilters.FileName | NotifyFilters.DirectoryName;
                    // Example: creating PRD_42.xml triggers an import, while ORD_42.xml is
                    // ignored.
                    watcher.Filter = "PRD_*.xml";
                    watcher.Created += new FileSystemEventHandler(OnFileCreatedChanged);
                    watcher.EnableRaisingEvents = true;             
                    // Kept in a field, so the watcher is not collected once this method returns.
                    m_watcher = watcher;
                }
            }
            catch(Exception Ex)
            {
                s_log.Error("Error importing production receipts", Ex);
                throw;
            }
        }

        // Define the event handlers.
        private static void OnFileCreatedChanged(object source, FileSystemEventArgs e)
        {
            try
            {
                // CompareExchange sets the flag from 0 to 1 and returns the old value; a return of
                // 1 means an import is already running, so this event is dropped, not queued.
                // Example: three files created together give one import, and the other two events
                // do nothing.
                if (Interlocked.CompareExchange(ref m_isLocked, 1, 0) == 0)
                {                   
                    try
                    {
                        // The one-second pause runs while the flag is held, so events arriving
                        // during it are dropped too.
                        System.Threading.Thread.Sleep(1000);
                        // Opens a fresh connection for each event because the one from
                        // StartActions was disposed when that method returned.
                        using (SboConnection sboComp = TordeniaDbConnectionMgr.GI.GetOpenSboConnection())
                        {
                            TordeniaProductionReceiptProvider sProv = new TordeniaProductionReceiptProvider(sboComp);
                            sProv.ImportProductionReceipt(null);
                        }
                    }
                    finally
                    {
                        // Reset in finally so a failed import does not leave the flag at 1 and
                        // block every later event.
                        m_isLocked = 0;
                    }          
                }
            }
            catch (Exception Ex)
            {
                // Errors are logged and not rethrown, so one failed import leaves the watcher
                // running for later files.
                s_log.Error("Error importing production receipt", Ex);
            }
        }


    }
}
