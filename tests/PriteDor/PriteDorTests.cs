/*
 * Runs PriteDor's setup program, pallet robot, production issue import and route release on fresh
 * databases and checks the rows and files each leaves behind. RunAddUpdateData loads the setup
 * program by name, points its connection string and script root at the test's database and invokes
 * its Main; PrepareRobot and PrepareIssues build on it by setting folder paths. Tests drop a data
 * file and then an empty signal file into a folder. They read results back through Scalar, Lines
 * and Monitor, which fold whole tables into one string so a single Assert.Equal checks them. Each
 * test instance owns a temporary folder that Dispose removes, and the collection attribute keeps
 * these tests from running in parallel with others that share the connection manager singleton
 * PrepareRobot sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Sbo.Garratec.Data.Generators.OnReleaseOfRouteController;
using Fensanix.Sbo.Garratec.Data.Providers;
using Fensanix.Sbo.Garratec.PriteDor.Extensions.Interfacing;
using Fensanix.Sbo.Garratec.PriteDor.Generators.OnReleaseOfRouteController;
using Fensanix.Sbo.Garratec.PriteDor.PalletRobot;
using Xunit;

namespace Enterprise.Tests.PriteDor
{
    /// <summary>
    /// PriteDor on the sample rows, its extensions registered by AddUpdateData's Main: order 4001 makes
    /// PD-SAUCE from PD-TOMATO (50 loose expiring first, 120 on pallet 4001, 120 on pallet 4002) and
    /// PD-OIL (30 in tank 7); route 4001 holds pick lists 4021 and 4022 (shipping ID 1) and 4023
    /// (ID 2) for 10, 5 and 8 of the 40 PD-SAUCE on PD-DISPATCH.
    /// </summary>
    [Collection("TordeniaDbConnectionMgr")]
    public class PriteDorTests : IDisposable
    {
        /// <summary>
        /// The OF header of the issue (CD) files, with the nine semicolon-separated columns the
        /// import requires.
        /// </summary>
        private const string IssueHeader = "OF;4001;PD-SAUCE;PD4001;PD-L1;100;98;2024-01-05;1\r\n";

        /// <summary>
        /// An '_' in the folders, as ordinary folder names have: the file names alone carry the parts.
        /// </summary>
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pritedor_" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // The delete is recursive, so the in, out and Archive subfolders go with it.
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void AddUpdateDataRegistersExtensionsAndCompiledScriptAndUpdatesOnSecondRun()
        {
            using (var db = new TestDatabase())
            using (var conn = db.Open())
            {
                // Running setup twice checks that a second run updates rather than duplicates rows
                // and keeps a parameter value changed in between.
                RunAddUpdateData(db);
                conn.ExecuteNonQuery("UPDATE [TORDENIA_EXTP] SET [Value] = '/data/issues' WHERE [Code] = 'PRDIS-GR.IM_I_PTH'");
                RunAddUpdateData(db);

                Assert.Equal("PRDIS-GR ISBOPRDI,PRDRE-GR ISBOPRDR,RELRO-GR RR_C", Scalar(conn, "SELECT GROUP_CONCAT([Code], ' ', [ExtensionTypeCode] ORDER BY [Code]) FROM [TORDENIA_EXT]"));
                Assert.Equal(new[] { typeof(SboProductionIssueInterface), typeof(SboProductionReceiptInterface), typeof(OnReleaseOfRouteController) },
                    Scalar(conn, "SELECT GROUP_CONCAT([Type] ORDER BY [Code] SEPARATOR '|') FROM [TORDENIA_EXT]").Split('|').Select(name => Type.GetType(name, true)));
                Assert.Equal("PRDIS-GR.IM_I_PTH PRDIS-GR CONVSTR IM_I_PTH,REP_K PRDRE-GR CONVINT REP_K,WPRNAME PRDRE-GR CONVSTR WPRNAME",
                    Scalar(conn, "SELECT GROUP_CONCAT([Code], ' ', [ExtensionCode], ' ', [ConvertorCode], ' ', [ParamKey] ORDER BY [Code]) FROM [TORDENIA_EXTP]"));
                // The value set between the runs stays, and the issue interface finds it under its type.
                var parameters = new TordeniaParameterValueProvider(conn).GetParameterValuesAsDictionary("ISBOPRDI", true, true);
                Assert.Equal("/data/issues", TordeniaParameterValueProvider.GetParameterValue<string>(parameters, "IM_I_PTH"));

                string source = File.ReadAllText(Path.Combine(ScriptRoot, "WorkflowScript_ProductionReceiptScript", "WorkflowScript_ProductionReceiptPriteDorScript.cs"));
                // There is one compiled script row, and its stored source is exactly the file's
                // text.
                Assert.Equal("1 ProductionReceiptPriteDorScript HOOK_FLOW", Scalar(conn, "SELECT CONCAT(COUNT(*), ' ', MAX([Name]), ' ', MAX([ExecutionType])) FROM [TORDENIA_WFSC]"));
                Assert.Equal(source, Scalar(conn, "SELECT [Source] FROM [TORDENIA_WFSC]"));
            }
        }

        [Fact]
        public void PalletRobotImportsPendingReceiptsKeepsSignalsOfBadOrdersThenWatches()
        {
            using (var db = new TestDatabase(true))
            using (var conn = db.Open())
            {
                string output;
                string input = PrepareRobot(db, conn, out output);
                // One order from the sample data, one order number not in it, and a name whose
                // order part is not a number; only the first may be exported.
                Write(input, "OF_IN_4001_20240105083000", ".SEM", "4001");
                Write(input, "OF_IN_9999_20240105083100", ".SEM", "9999");
                Write(input, "OF_IN_X_20240105083200", ".SEM", "PO4001");

                // StartActions works through the files already waiting before it returns, as the
                // asserts right after show, and then keeps watching the folder.
                new PerformPalletRobotTasks().StartActions();

                AssertExported(output, "20240105083000");
                // The signal files of the two bad orders stay in the input folder, while the
                // exported order's signal is gone.
                Assert.Equal(new[] { "OF_IN_9999_20240105083100.SEM", "OF_IN_X_20240105083200.SEM" }, Directory.GetFiles(input, "*.SEM").Select(Path.GetFileName).OrderBy(name => name));

                Write(input, "OF_IN_4001_20240105090000", ".SEM", "4001");
                // A file dropped after start is handled in the background, so the test polls up to
                // 100 times at 100 ms, ten seconds in all, for the output signal.
                for (int i = 0; i < 100 && !File.Exists(Path.Combine(output, "OF_OUT_4001_20240105090000.SEM")); i++) Thread.Sleep(100);
                AssertExported(output, "20240105090000");
            }
        }

        [Fact]
        public void PalletRobotServiceStartReturnsWhileTheFirstImportWaitsForTheDatabase()
        {
            using (var db = new TestDatabase(true))
            using (var conn = db.Open())
            using (var other = db.Open())
            {
                string output;
                string input = PrepareRobot(db, conn, out output);
                Write(input, "OF_IN_4001_20240105083000", ".SEM", "4001");

                // Another session holds the config table: the first import waits for it.
                other.ExecuteNonQuery("LOCK TABLES [TORDENIA_CONF] WRITE");
                try
                {
                    // OnStart is a non-public instance method, so it is reached by reflection.
                    MethodInfo onStart = typeof(PalletRobotService).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance);
                    // Start must return within five seconds even though the first import is still
                    // waiting on the lock, and nothing is exported yet.
                    Assert.True(System.Threading.Tasks.Task.Run(() => onStart.Invoke(new PalletRobotService(), new object[] { new string[0] })).Wait(5000));
                    Assert.False(File.Exists(Path.Combine(output, "OF_OUT_4001_20240105083000.SEM")));
                }
                finally
                {
                    // Unlocking in finally lets the blocked import go on and keeps the lock from
                    // outliving a failed assert.
                    other.ExecuteNonQuery("UNLOCK TABLES");
                }
                for (int i = 0; i < 100 && !File.Exists(Path.Combine(output, "OF_OUT_4001_20240105083000.SEM")); i++) Thread.Sleep(100);
                AssertExported(output, "20240105083000");
            }
        }

        [Fact]
        public void IssueGroupConsumesListedPalletsAndTankReceivesOutputAndArchives()
        {
            using (var db = new TestDatabase(true))
            using (var conn = db.Open())
            {
                PrepareIssues(db, conn);
                // The tomato line's description is quoted because it contains the separator; the
                // LS lines name the pallets to take, in that order.
                WriteGroup("004001_01", "MP;PD-TOMATO;\"Tomatoes; red\";0;200;196\r\nMP;PD-OIL;Olive oil;7;10;9.5", "MP;PD-TOMATO;000000000000040020\r\nMP;PD-TOMATO;000000000000040013", true);

                List<int> entries = new TordeniaProductionIssueProvider(conn).ImportProductionIssue(null);

                // Monitor shows the job reference and a Summary result pointing at entry 1, with
                // no message.
                Assert.Equal("[004001_01] Summary 1 ", Monitor(conn, entries.Single()));
                // The pallets in the order listed, not the loose stock expiring first; the oil from the tank's location.
                Assert.Equal("PD-OIL PD-TANK7 - 9.500000 O-01,PD-TOMATO PD-RAW 4002 120.000000 T-02,PD-TOMATO PD-RAW 4001 76.000000 T-01", Lines(conn, "IGE1"));
                Assert.Equal("PD-SAUCE LC01IN - 98.000000 PD4001", Lines(conn, "IGN1"));
                // The 196 tomatoes come first from pallet 4002, all 120 of them, then 76 from
                // pallet 4001, leaving 120 - 76 = 44 on it.
                Assert.Equal("44.000000", Scalar(conn, "SELECT [Quantity] FROM [TORDENIA_INVE] WHERE [LogUnitIdentKey] = 4001"));
                // The signal files are gone and the three data files are moved into Archive, so
                // the job folder is empty.
                Assert.Empty(Directory.GetFiles(m_folder));
                Assert.Equal(new[] { "CC004001_01.csv", "CD004001_01_F.csv", "LS004001_01.csv" },
                    Directory.GetFiles(Path.Combine(m_folder, "Archive"), "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(name => name));
            }
        }

        [Fact]
        public void HeaderThatIsNoOfLineIsReportedAsErrorThenTheResubmittedJobTakesFirstExpiringStock()
        {
            using (var db = new TestDatabase(true))
            using (var conn = db.Open())
            {
                PrepareIssues(db, conn);
                var provider = new TordeniaProductionIssueProvider(conn);
                WriteGroup("004001_02", "MP;PD-TOMATO;Tomatoes;0;60;60", "", true);
                // Overwrites the CD data file with a header that starts XX instead of OF, keeping
                // its length and columns.
                File.WriteAllText(Path.Combine(m_folder, "CD004001_02_F.csv"), "XX" + IssueHeader.Substring(2) + "MP;PD-TOMATO;Tomatoes;0;60;60\r\n");

                int entry = provider.ImportProductionIssue(null).Single();
                Assert.Equal("[004001_02] Error  Header line in CDnnnnnn_ii_F.CSV file is not an 'OF' line with 9 columns", Monitor(conn, entry));
                Assert.Equal("0", Scalar(conn, "SELECT COUNT(*) FROM [IGE1]"));

                // The corrected file is restored and the same monitor entry is passed back, so the
                // import reruns that job and updates that entry rather than returning a new one.
                File.WriteAllText(Path.Combine(m_folder, "CD004001_02_F.csv"), IssueHeader + "MP;PD-TOMATO;Tomatoes;0;60;60\r\n");
                Assert.Equal(new[] { entry }, provider.ImportProductionIssue(entry));
                Assert.Equal("[004001_02] Summary 1 ", Monitor(conn, entry));
                // With no pallets listed, the 60 tomatoes are taken expiring first: all 50 loose
                // ones at T-00, then 10 from pallet 4001.
                Assert.Equal("PD-TOMATO PD-RAW - 50.000000 T-00,PD-TOMATO PD-RAW 4001 10.000000 T-01", Lines(conn, "IGE1"));
            }
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void GroupWithoutReceiptFileOrWithCancelFileIsLeftAlone(bool withReceiptFile, bool withCancelFile)
        {
            using (var db = new TestDatabase(true))
            using (var conn = db.Open())
            {
                PrepareIssues(db, conn);
                WriteGroup("004001_03", "MP;PD-TOMATO;Tomatoes;0;60;60", "", withReceiptFile);
                if (withCancelFile) Write(m_folder, "CD004001_03_C", ".sem", IssueHeader);
                string[] files = Directory.GetFiles(m_folder);

                // A job lacking its CC file, or carrying a cancel signal, is skipped entirely:
                // nothing is imported, every file stays where it was, and no monitor row is
                // written.
                Assert.Empty(new TordeniaProductionIssueProvider(conn).ImportProductionIssue(null));
                Assert.Equal(files, Directory.GetFiles(m_folder));
                Assert.Equal("0", Scalar(conn, "SELECT COUNT(*) FROM [TORDENIA_IMON]"));
            }
        }

        [Fact]
        public void RouteShipsPackedPickListsPerShippingGroup()
        {
            using (var db = new TestDatabase(true))
            using (var conn = db.Open())
            {
                RunAddUpdateData(db);
                Assert.Equal("The items are shipped.", ReleaseRoute(conn));
                // A delivery per group and customer: 4023 has 4021's customer but another shipping ID.
                Assert.Equal("4021 1 C20000 10.000000,4022 2 C30000 5.000000,4023 3 C20000 8.000000", Scalar(conn,
                    "SELECT GROUP_CONCAT([D].[BaseEntry], ' ', [D].[DocEntry], ' ', [H].[CardCode], ' ', [D].[Quantity] ORDER BY [D].[BaseEntry]) FROM [DLN1] [D] INNER JOIN [ODLN] [H] ON [H].[DocEntry] = [D].[DocEntry]"));
                Assert.Equal("S,S,S", Scalar(conn, "SELECT GROUP_CONCAT([PickListStatus] ORDER BY [DocEntry]) FROM [TORDENIA_PLHE]"));
                // The 40 on dispatch, less 10 + 5 + 8 shipped, leaves 17.
                Assert.Equal("17.000000", Scalar(conn, "SELECT [Quantity] FROM [TORDENIA_INVE] WHERE [StorageLocation] = 'PD-DISPATCH'"));
            }
        }

        [Fact]
        public void FailedShippingGroupIsRolledBackAndListedWhileTheOtherShips()
        {
            using (var db = new TestDatabase(true))
            using (var conn = db.Open())
            {
                RunAddUpdateData(db);
                // With 12 on dispatch, group 1 takes 10 for 4021, leaving 2, and then fails on
                // 4022's 5. Its rollback restores 12, and group 2's 8 leaves 4.
                conn.ExecuteNonQuery("UPDATE [TORDENIA_INVE] SET [Quantity] = 12 WHERE [StorageLocation] = 'PD-DISPATCH'");

                var failure = Assert.Throws<FensanixException>(() => ReleaseRoute(conn));
                // The error for ID 1 is raised after ID 2 has shipped, so a failing group does not
                // stop the others.
                Assert.Equal("Error shipping picklists for ID 1: There is not 5 of 'PD-SAUCE' on location 'PD-DISPATCH' to deliver. \r\n", failure.Message);
                Assert.Equal("4023", Scalar(conn, "SELECT GROUP_CONCAT([BaseEntry]) FROM [DLN1]"));
                // After the rollback, 4021 and 4022 are not in status S; only 4023 is shipped.
                Assert.Equal("K,L,S", Scalar(conn, "SELECT GROUP_CONCAT([PickListStatus] ORDER BY [DocEntry]) FROM [TORDENIA_PLHE]"));
                Assert.Equal("4.000000", Scalar(conn, "SELECT [Quantity] FROM [TORDENIA_INVE] WHERE [StorageLocation] = 'PD-DISPATCH'"));
            }
        }

        [Fact]
        public void RouteWithAPickListStillOpenShipsNothing()
        {
            using (var db = new TestDatabase(true))
            using (var conn = db.Open())
            {
                RunAddUpdateData(db);
                // A pick list on the same route in status R makes the release ship nothing, not
                // even the other lists.
                conn.ExecuteNonQuery("INSERT INTO [TORDENIA_PLHE] ([DocEntry], [CardCode], [RouteKey], [PickListProposalEntry], [PickListStatus]) VALUES (4024, 'C30000', 4001, 4012, 'R')");

                Assert.Equal("No items where shipped.", ReleaseRoute(conn));
                Assert.Equal("0", Scalar(conn, "SELECT COUNT(*) FROM [ODLN]"));
            }
        }

        [Theory]
        [InlineData("a;\"b;c\";d\r\ne;f", "a|b;c|d/e|f")]
        [InlineData("\"x\"\"y\";\"l1\r\nl2\"\r\nz\r\n", "x\"y|l1\r\nl2/z")]
        [InlineData("OF;1;\r\nMP;2;\r\n", "OF|1|/MP|2|")]
        [InlineData("a;b\r\n\r\nc;d\r\n", "a|b/c|d")]
        [InlineData("OF;1;", "OF|1|")]
        public void CsvReaderReadsQuotedFieldsAndCrLfLines(string text, string expected)
        {
            // The cases are a quoted field holding the separator, a doubled quote and a line break
            // inside quotes, a trailing separator giving an empty last field, a blank line
            // skipped, and a last line with no line break.
            var reader = new CsvReader(new StringReader(text), new CsvReader.Settings { FieldSeparator = ';' });
            Assert.Equal(expected, string.Join("/", reader.Select(fields => string.Join("|", fields))));
        }

        private static string ScriptRoot
        {
            get { return Path.Combine(TestDatabase.Root, "Fensanix.Sbo.Garratec.PriteDor", "WorkflowScripts"); }
        }

        /// <summary>
        /// AddUpdateData's Main on the test's database, with the script root it has when started from its folder.
        /// </summary>
        private static void RunAddUpdateData(TestDatabase db)
        {
            // The type is loaded by assembly-qualified name, so the AddUpdateData assembly must be
            // loadable from the test's folder.
            Type program = Type.GetType("AddUpdateData.Program, AddUpdateData", true);
            program.GetField("CONNECTION_STRING").SetValue(null, db.ConnectionString);
            // SCRIPT_ROOT is private static and CONNECTION_STRING public; both are set before Main
            // so it works on this database and finds the scripts.
            program.GetField("SCRIPT_ROOT", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ScriptRoot);
            program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
        }

        /// <summary>
        /// AddUpdateData run, the robot's input and output folders made and configured, and its
        /// connection source set; returns the input folder.
        /// </summary>
        private string PrepareRobot(TestDatabase db, SboConnection conn, out string output)
        {
            RunAddUpdateData(db);
            string input = Directory.CreateDirectory(Path.Combine(m_folder, "in")).FullName;
            output = Directory.CreateDirectory(Path.Combine(m_folder, "out")).FullName;
            // One statement sets IM_I_PTH to the input folder and IM_O_PTH to the output folder
            // through the CASE.
            conn.ExecuteNonQuery("UPDATE [TORDENIA_CONF] SET [ConfigValue] = CASE [Code] WHEN 'IM_I_PTH' THEN @p0 ELSE @p1 END WHERE [Code] IN ('IM_I_PTH', 'IM_O_PTH')", input, output);
            // The robot takes its connections from the process-wide manager, so the manager must
            // point at this test's database before the robot starts.
            TordeniaDbConnectionMgr.GI.SetConnectionSource(db.ConnectionString);
            return input;
        }

        private void PrepareIssues(TestDatabase db, SboConnection conn)
        {
            RunAddUpdateData(db);
            // The issue import reads its folder from this parameter of the PRDIS-GR extension.
            conn.ExecuteNonQuery("UPDATE [TORDENIA_EXTP] SET [Value] = @p0 WHERE [Code] = 'PRDIS-GR.IM_I_PTH'", m_folder);
        }

        /// <summary>
        /// The issue (CD), pallet (LS) and receipt (CC, line 1: 98) files of one job with their signals.
        /// </summary>
        private void WriteGroup(string reference, string issueLines, string palletLines, bool withReceiptFile)
        {
            Write(m_folder, "CD" + reference + "_F", ".sem", IssueHeader + issueLines + "\r\n");
            // The LS header carries seven columns and the CC header eight, against the CD file's
            // nine.
            Write(m_folder, "LS" + reference, ".sem", "OF;4001;PD-SAUCE;PD4001;PD-L1;100;98\r\n" + palletLines + "\r\n");
            if (withReceiptFile) Write(m_folder, "CC" + reference, ".sem", "OF;4001;PD-SAUCE;PD4001;PD-L1;100;98;2024-01-05\r\nLC;1;100;98\r\n");
        }

        /// <summary>
        /// A data file, then its signal file.
        /// </summary>
        private static void Write(string folder, string name, string signalExtension, string text)
        {
            File.WriteAllText(Path.Combine(folder, name + ".csv"), text);
            // The empty signal is written after the data, so anything reacting to the signal finds
            // the data file complete.
            File.WriteAllText(Path.Combine(folder, name + signalExtension), "");
        }

        private static void AssertExported(string output, string dateTime)
        {
            // The export is a single line whose fourth field is any 18 digits, and its file names
            // take the date-time part of the input file's name.
            Assert.Matches("^4001;PD-SAUCE;Tomato sauce 5 l;[0-9]{18};PD4001;$", File.ReadAllText(Path.Combine(output, "OF_OUT_4001_" + dateTime + ".CSV")));
            Assert.True(File.Exists(Path.Combine(output, "OF_OUT_4001_" + dateTime + ".SEM")));
        }

        /// <summary>
        /// The route released as the add-on does it: the RR_C extension with its parameters.
        /// </summary>
        private static string ReleaseRoute(SboConnection conn)
        {
            var parameters = new TordeniaParameterValueProvider(conn).GetParameterValuesAsDictionary("RR_C", true, true);
            // Creates the extension registered under RR_C and runs it for route 4001 with the
            // parameters of that type.
            return TordeniaExtensionLoader.Create<IOnReleaseOfRouteController>(conn, "RR_C").PerformActions(parameters, 4001);
        }

        private static string Monitor(SboConnection conn, int entry)
        {
            // COALESCE turns a missing result entry or message into an empty string, which is why
            // an error reads with two spaces and a summary ends in one.
            return Scalar(conn, "SELECT CONCAT([FileName], ' ', [ProcessType], ' ', COALESCE([ResultDocEntry], ''), ' ', COALESCE([Message], '')) FROM [TORDENIA_IMON] WHERE [DocEntry] = @p0", entry);
        }

        private static string Lines(SboConnection conn, string table)
        {
            // Rows without a log unit show '-', and ordering by document and line keeps the string
            // stable.
            return Scalar(conn, "SELECT GROUP_CONCAT([ItemCode], ' ', [StorageLocation], ' ', COALESCE([LogUnitIdentKey], '-'), ' ', [Quantity], ' ', [BatchNumber] ORDER BY [DocEntry], [LineNum]) FROM [" + table + "]");
        }

        private static string Scalar(SboConnection conn, string sql, params object[] values)
        {
            // A null or DBNull result comes back as an empty string.
            return Convert.ToString(conn.ExecuteScalar(sql, values));
        }
    }
}
