/*
 * Starts the pallet robot either as a Windows service or, with the console switch, in the
 * foreground. Main parses the arguments, looks up the named connection string and hands it to
 * TordeniaDbConnectionMgr.GI before either path starts, since every import opens its connection
 * from there.
 */
using System;
using System.Globalization;
using System.ServiceProcess;
using System.Reflection;
using Fensanix.Foundation.CommandLine;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Utilities;
using System.Configuration;

namespace Fensanix.Sbo.Garratec.PriteDor.PalletRobot
{
    /// <summary>
    /// Service for automatic creation of documents.
    /// </summary>
    class Program
    {
        private PerformPalletRobotTasks m_performPalletRobotTasks;
        /// <summary>
        /// Instance for logging.
        /// </summary>
        private static readonly ILog s_log = LogProvider.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        static void Main(string[] args)
        {
            CommandLineSettings commandLineSettings = new CommandLineSettings();
            if (!Parser.ParseArgumentsWithUsageWithErrorMessage(args, commandLineSettings))
            {
                s_log.Error("There were errors when parsing the command line parameters of the application!");
                return;
            }

            // If the name is not in App.config, the indexer returns null and this line throws
            // before any work starts.
            string connectionString = ConfigurationManager.ConnectionStrings[commandLineSettings.ConnectionStringName].ConnectionString;

            TordeniaDbConnectionMgr.GI.SetConnectionSource(connectionString);
            
            if (!commandLineSettings.Console)
            {
                ServiceBase[] servicesToRun = new ServiceBase[]
                    {
                        
                        new PalletRobotService()
                    };
                ServiceBase.Run(servicesToRun);
            }
            else
            {
                LogProvider.SetConsoleAppender("I");

                try
                {
                    Console.WriteLine();
                    Console.WriteLine("Starting service...");

                    var service = new Program();
                    service.m_performPalletRobotTasks = new PerformPalletRobotTasks();
                    // Unlike the service, this runs the first import and the watcher set-up on the
                    // main thread, so a failure reaches the catch below.
                    service.m_performPalletRobotTasks.StartActions();

                    Console.WriteLine("Press <Enter> to close, <Ctrl+C> to abort");

                    // The watcher raises its events on other threads while this waits; once Main
                    // returns, the process ends and watching stops.
                    Console.ReadLine();

                    Console.WriteLine("Terminating...");
                }
                catch (Exception exception)
                {
                    // Waits for Enter after a failure, so the message stays readable before the
                    // window closes.
                    Console.WriteLine(Environment.NewLine + "Failed to start service:");
                    Console.WriteLine(ExceptionHelper.Format(exception, CultureInfo.InstalledUICulture));

                    Console.WriteLine(Environment.NewLine + "Press 'enter' to exit...");

                    Console.ReadLine();
                }
            }
        }
    }
}
