using System;
using System.Collections.Generic;
using System.Globalization;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data.Generators.OnReleaseOfRouteController;
using Fensanix.Sbo.Garratec.Data.Providers;

namespace WmsHost
{
    /// <summary>
    /// The warehouse add-on's side of the extensions it hosts, loaded from the registry: the
    /// interface monitor's production issue import, the release of a route and the scanning of a
    /// value. Prints what came back.
    /// </summary>
    internal static class Program
    {
        private const string Usage = "WmsHost issue [<monitor entry>] | route <docEntry> | scan <value>   [/db:<company database>]";
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(Program));

        private static int Main(string[] args)
        {
            var words = new List<string>();
            string database = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("/db:", StringComparison.OrdinalIgnoreCase)) database = arg.Substring(4);
                else words.Add(arg);
            }
            if (words.Count == 0 || (words[0] != "issue" && words.Count < 2))
            {
                Console.WriteLine(Usage);
                return 1;
            }

            // BelviRio registers its barcode controller in its own company; PriteDor in 319.
            database = database ?? (words[0] == "scan" ? "SBODemo_US_320" : "SBODemo_US_319");
            string connectionString = "Server=localhost;CompanyDB=" + database + ";ExtraDb=TORDENIA_" + database + ";UseTrusted=False;DbUserName=sa;DbPassword=<db-password>;" +
                "UserName=manager;Password=<password>;Pooling=True;MinPoolSize=2;MaxPoolSize=10;ServerType=MSSQL2008;DBCultureInfo=en-US;LicenseServer=localhost:30000";
            LogProvider.SetConsoleAppender("I");
            try
            {
                using (var conn = new SboConnection(connectionString))
                {
                    conn.Open();
                    switch (words[0])
                    {
                        case "issue":
                            Issue(conn, words.Count > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : (int?)null);
                            break;
                        case "route":
                            Route(conn, int.Parse(words[1], CultureInfo.InvariantCulture));
                            break;
                        case "scan":
                            Scan.Run(conn, words[1]);
                            break;
                        default:
                            Console.WriteLine(Usage);
                            return 1;
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed: " + ex.Message);
                return 2;
            }
        }

        /// <summary>
        /// The interface monitor's scan for new production issues, or the job of a monitor entry
        /// again; prints the monitor rows the jobs wrote.
        /// </summary>
        private static void Issue(SboConnection conn, int? monitorEntry)
        {
            List<int> entries = new TordeniaProductionIssueProvider(conn).ImportProductionIssue(monitorEntry);
            if (entries.Count == 0) Console.WriteLine("No complete production issue was found.");
            foreach (int entry in entries)
            {
                using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log, "SELECT [FileName], [ProcessType], [ResultDocEntry], [Message] FROM [TORDENIA_IMON] WHERE [DocEntry] = @p0", conn, entry))
                {
                    Console.WriteLine("Monitor entry {0}: job {1}, {2}, issue {3} {4}", entry, rs.GetTypedValue<string>("FileName"), rs.GetTypedValue<string>("ProcessType"),
                        rs.GetTypedValue<int?>("ResultDocEntry"), rs.GetTypedValue<string>("Message"));
                }
            }
        }

        /// <summary>
        /// Releases the route as the add-on does: the RR_C extension with its parameters; prints
        /// its message, or the shipping groups that failed.
        /// </summary>
        private static void Route(SboConnection conn, int docEntry)
        {
            var controller = TordeniaExtensionLoader.Create<IOnReleaseOfRouteController>(conn, "RR_C");
            var parameters = new TordeniaParameterValueProvider(conn).GetParameterValuesAsDictionary("RR_C", true, true);
            try
            {
                Console.WriteLine(controller.PerformActions(parameters, docEntry));
            }
            catch (FensanixException ex)
            {
                Console.WriteLine("Failed shipping groups:");
                Console.WriteLine(ex.Message);
            }
        }
    }
}
