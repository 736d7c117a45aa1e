/*
 * Exercises the data layer on a fresh database per test. It covers registering extensions and
 * parameters and reading them back typed, dropping work done in a transaction scope that never
 * completes, retrying a transactional call after a lock wait times out, refusing a workflow script
 * that fails to compile, and reading GS1 scans without any database. Connections come from a
 * TestDatabase and are disposed before it, because disposing the TestDatabase drops the whole
 * database.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using Fensanix.Foundation;
using Fensanix.Foundation.Barcode;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Generators.BarcodeController;
using Fensanix.Foundation.Data.Sbo.Providers;
using Xunit;

namespace Enterprise.Tests.Data
{
    public class DataLayerTests
    {
        [Fact]
        public void RegistryAddsThenUpdatesAndReadsParametersTyped()
        {
            using (var db = new TestDatabase())
            using (var conn = db.Open())
            {
                var updater = new TordeniaDbVersionUpdaterProvider(conn);
                // Registering the same code a second time updates the existing row rather than
                // adding one, so the name and type read below are the second call's and the table
                // keeps a single row.
                updater.AddUpdateExtension("EXT", "First", typeof(DataLayerTests), "ISBOPRDR");
                updater.AddUpdateExtension("EXT", "Second", typeof(TestDatabase), "ISBOPRDR");
                updater.AddUpdateExtensionParameter("EXT.N", "Number", "EXT", "CONVINT", "", "N");
                updater.AddUpdateExtensionParameter("EXT.S", "Text", "EXT", "CONVSTR", "", "S");
                conn.ExecuteNonQuery("UPDATE [TORDENIA_EXTP] SET [Value] = '42' WHERE [Code] = 'EXT.N'");
                // Re-registering with a default of 7 keeps the 42 stored just before, which the
                // typed read below still returns.
                updater.AddUpdateExtensionParameter("EXT.N", "Number", "EXT", "CONVINT", "7", "N");

                var extension = new TordeniaExtensionProvider(conn).GetBO("EXT");
                Assert.Equal("Second", extension.Name);
                Assert.Equal(typeof(TestDatabase), Type.GetType(extension.Type));
                Assert.Equal(1L, Convert.ToInt64(conn.ExecuteScalar("SELECT COUNT(*) FROM [TORDENIA_EXT]")));
                Assert.Null(new TordeniaExtensionProvider(conn).GetBO("NONE"));

                // The dictionary is looked up by the extension type code both registrations used,
                // and it is keyed by each parameter's key, N and S, not by its code.
                var parameters = new TordeniaParameterValueProvider(conn).GetParameterValuesAsDictionary("ISBOPRDR", true, true);
                Assert.Equal(42, TordeniaParameterValueProvider.GetParameterValue<int>(parameters, "N"));
                // S was registered with an empty value and reads back as null; a key not in the
                // dictionary gives the type's default, 0, rather than an exception.
                Assert.Null(TordeniaParameterValueProvider.GetParameterValue<string>(parameters, "S"));
                Assert.Equal(0, TordeniaParameterValueProvider.GetParameterValue<int>(parameters, "MISSING"));
            }
        }

        [Fact]
        public void ScopeNotCompletedLeavesNothing()
        {
            using (var db = new TestDatabase())
            {
                // The connection is opened inside the scope, so its insert joins the ambient
                // transaction; leaving the scope without Complete rolls it back, and a new
                // connection finds nothing.
                using (TransactionScope scope = TordeniaDbConnection.GetNewTransactionScope())
                using (var conn = db.Open())
                {
                    new TordeniaDbVersionUpdaterProvider(conn).AddUpdateExtension("EXT", "Gone", typeof(DataLayerTests), "RR_C");
                }
                using (var conn = db.Open())
                {
                    Assert.Null(new TordeniaExtensionProvider(conn).GetBO("EXT"));
                }
            }
        }

        [Fact]
        public void InvokeRetriesAfterALockTimeOutAndCommits()
        {
            using (var db = new TestDatabase())
            using (var conn = db.Open())
            using (var blocker = db.Open())
            {
                new TordeniaDbVersionUpdaterProvider(conn).AddUpdateExtension("EXT", "Old", typeof(DataLayerTests), "RR_C");
                // The second session opens a transaction and updates the row, holding its lock
                // until the delayed rollback about 1.5 seconds later.
                blocker.ExecuteNonQuery("START TRANSACTION; UPDATE [TORDENIA_EXT] SET [Name] = 'Locked' WHERE [Code] = 'EXT'");
                Task release = Task.Delay(1500).ContinueWith(t => blocker.ExecuteNonQuery("ROLLBACK"));

                int attempts = 0;
                int rows = conn.InvokeMethodInTransactionWithRetries<int>(delegate (TordeniaDbConnection c, object[] p)
                {
                    attempts++;
                    // With a one-second lock wait, the first attempt fails while the row is still
                    // held. The retry wrapper runs the delegate again, so attempts reaches at
                    // least 2, and a run after the rollback succeeds.
                    c.ExecuteNonQuery("SET SESSION innodb_lock_wait_timeout = 1");
                    // p[0] is the trailing argument passed to the wrapper, here New.
                    return c.ExecuteNonQuery("UPDATE [TORDENIA_EXT] SET [Name] = @p0 WHERE [Code] = 'EXT'", p[0]);
                }, "New");
                // Waiting lets the rollback finish before the blocking connection is disposed.
                release.Wait();

                Assert.True(attempts >= 2);
                Assert.Equal(1, rows);
                Assert.Equal("New", new TordeniaExtensionProvider(conn).GetBO("EXT").Name);
            }
        }

        [Fact]
        public void WorkflowScriptThatDoesNotCompileIsRefused()
        {
            string sourceFilePath = Path.GetTempFileName();
            using (var db = new TestDatabase())
            using (var conn = db.Open())
            {
                var provider = new TordeniaWorkflowScriptProvider(conn);
                var script = provider.GetNewBO();
                script.Name = "Broken";
                provider.AddBO(script);
                script.ExecutionType = "HOOK_FLOW";
                // An int method returning a string cannot compile, so the compile step must fail
                // with error CS0029 in its message.
                File.WriteAllText(sourceFilePath, "public class Broken { int M() { return \"x\"; } }");

                var ex = Assert.Throws<FensanixException>(() => provider.UpdateSourceFromFileAndCompile(script, sourceFilePath, conn));
                Assert.Contains("CS0029", ex.Message);
                // After the failed compile, the stored script, found through the workflow of the
                // same name, still has no source.
                Assert.Null(provider.GetBO(new TordeniaWorkflowProvider(conn).GetWorkflowByName("Broken").InternalKey).Source);
            }
            File.Delete(sourceFilePath);
        }

        [Theory]
        [InlineData("]C10104012345678901171231311012AB\u001D21S-77", false, "04012345678901", "12AB", "S-77")]
        [InlineData("010401234567890110LOT9", true, "04012345678901", "LOT9", null)]
        [InlineData("4012345678901", false, "4012345678901", null, null)]
        public void Gs1ControllerReadsElementStrings(string scan, bool force, string gtin, string lot, string serial)
        {
            // The GS1 separator character ends the variable-length lot, so the serial after it is
            // read as its own element; a bare 13-digit code comes back whole as the GTIN.
            BarcodeContainer container = new GS1BarcodeController().GetScannedData(scan, force, null);
            Assert.Equal(gtin, container.GS1DataObject.GTIN);
            Assert.Equal(lot, container.GS1DataObject.LotNumber);
            Assert.Equal(serial, container.SerialNumber);
        }
    }
}
