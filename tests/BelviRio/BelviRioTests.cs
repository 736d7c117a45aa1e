/*
 * Runs BelviRio against test databases. The tests cover the production robot importing a receipt
 * and writing a confirmation, refused receipts and their messages, the update script registering
 * both extensions, and the registered barcode controller parsing scans. Each test opens its own
 * TestDatabase. Receipt tests write the file through PrepareReceipt and find the matching
 * confirmation through ReadConfirmation. The class is in the TordeniaDbConnectionMgr xUnit
 * collection, so it never runs in parallel with other classes there; this matters because the
 * first test repoints that manager's global connection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Fensanix.Foundation.Barcode;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Generators.BarcodeController;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Sbo.Garratec.BelviRio.Extensions.Interfacing;
using Fensanix.Sbo.Garratec.BelviRio.Generators.BarcodeController;
using Fensanix.Sbo.Garratec.BelviRio.ProductionRobot;
using Fensanix.Sbo.Garratec.Data.Providers;
using Xunit;

namespace Enterprise.Tests.BelviRio
{
    /// <summary>
    /// BelviRio on the sample rows: order 5001 makes BR-JUICE on line BR-L1 from 2 BR-APPLE (150 on
    /// hand) and 1 BR-BOTTLE (80), so at most 75 can be produced.
    /// </summary>
    [Collection("TordeniaDbConnectionMgr")]
    public class BelviRioTests
    {
        /// <summary>
        /// The receipt interface caches its output folder for the process: one folder for all tests.
        /// </summary>
        private static readonly string s_outputFolder = Path.Combine(Path.GetTempPath(), "belvirio-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A receipt that should succeed: 40 of BR-JUICE on line BR-L1 is within the 75 that can be
        /// produced, and it carries a batch and a best-before date. The theory reuses it for the
        /// case where the issue fails.
        /// </summary>
        private const string GoodReceipt = "<ProductionOrderDocNum>5001</ProductionOrderDocNum><ItemCode>BR-JUICE</ItemCode><ProductionLine>BR-L1</ProductionLine>" +
            "<Quantity>40</Quantity><BatchNumber>J-1</BatchNumber><BestBeforeDate>20301231</BestBeforeDate>";

        [Fact]
        public void RobotProducesOnLockedUnitAndConfirmsRemainingQuantity()
        {
            using (var db = new TestDatabase(true))
            using (var conn = db.Open())
            {
                string file = PrepareReceipt(db, conn, GoodReceipt);
                // The robot is built without a connection, so the shared connection manager is
                // pointed at this test database first.
                TordeniaDbConnectionMgr.GI.SetConnectionSource(db.ConnectionString);
                new PerformProductionRobotTasks().StartActions();

                XmlDocument confirmation = ReadConfirmation(file);
                Assert.Equal("Y", Field(confirmation, "Successful"));
                // 75 could be produced before the receipt. Producing 40 uses 80 apples (150 → 70)
                // and 40 bottles (80 → 40), so min(70 / 2, 40 / 1) = 35 remain producible.
                Assert.Equal("35", Field(confirmation, "AvailableToProduce"));
                Assert.Equal("", Field(confirmation, "ErrorNumber"));

                // The output is on the line's output location, on a new and locked logistic unit.
                Assert.Equal("BR-OUT1|J-1|40.000000|Y", Convert.ToString(conn.ExecuteScalar(
                    "SELECT CONCAT([StorageLocation], '|', [BatchNumber], '|', [Quantity], '|', [Locked]) FROM [TORDENIA_INVE] INNER JOIN [TORDENIA_LUID] ON [TORDENIA_LUID].[InternalKey] = [LogUnitIdentKey] WHERE [ItemCode] = 'BR-JUICE'")));
                // The components moved from the input location to the production location, less what was used.
                Assert.Equal("BR-APPLE BR-PL1 70.000000,BR-BOTTLE BR-PL1 40.000000", Convert.ToString(conn.ExecuteScalar(
                    "SELECT GROUP_CONCAT([ItemCode], ' ', [StorageLocation], ' ', [Quantity] ORDER BY [ItemCode]) FROM [TORDENIA_INVE] WHERE [ItemCode] IN ('BR-APPLE', 'BR-BOTTLE')")));
                // The completed quantity on production order 5001 is the 40 received.
                Assert.Equal(40m, Convert.ToDecimal(conn.ExecuteScalar("SELECT [CmpltQty] FROM [OWOR] WHERE [DocEntry] = 5001")));
            }
        }

        /// <summary>
        /// Each row gives the receipt body, optional SQL run before it, and the expected
        /// AvailableToProduce, ErrorNumber and ErrorMessage. Rows refused before stock is weighed
        /// expect -1 and error 0. The quantity 76 row expects 75, the most the stock allows.
        /// </summary>
        [Theory]
        [InlineData("<ProductionOrderDocNum>5001</ProductionOrderDocNum><ItemCode>BR-JUICE</ItemCode><ProductionLine>BR-L1</ProductionLine>", null,
            "-1", "0", "The quantity was not present in the file.")]
        [InlineData("<ProductionOrderDocNum>5001</ProductionOrderDocNum><ItemCode>BR-NONE</ItemCode><ProductionLine>BR-L1</ProductionLine><Quantity>1</Quantity>", null,
            "-1", "0", "The item code 'BR-NONE' is not known.")]
        [InlineData("<ProductionOrderDocNum>5001</ProductionOrderDocNum><ItemCode>BR-JUICE</ItemCode><ProductionLine>BR-L2</ProductionLine><Quantity>1</Quantity><BatchNumber>J-1</BatchNumber><BestBeforeDate>20301231</BestBeforeDate>", null,
            "-1", "0", "The production line 'BR-L2' in the file is not the same as the production line 'BR-L1' on the production order.")]
        [InlineData("<ProductionOrderDocNum>5001</ProductionOrderDocNum><ItemCode>BR-JUICE</ItemCode><ProductionLine>BR-L1</ProductionLine><Quantity>1</Quantity><BestBeforeDate>20301231</BestBeforeDate>", null,
            "-1", "0", "The batch number was not present in the file.")]
        [InlineData("<ProductionOrderDocNum>5001</ProductionOrderDocNum><ItemCode>BR-JUICE</ItemCode><ProductionLine>BR-L1</ProductionLine><Quantity>76</Quantity><BatchNumber>J-1</BatchNumber><BestBeforeDate>20301231</BestBeforeDate>", null,
            "75", "0", "There is not enough stock to produce. Only '75' can be produced.")]
        // Counted in the warehouse but not moved to the line: the issue fails and nothing is posted.
        [InlineData(GoodReceipt, "UPDATE [TORDENIA_INVE] SET [StorageLocation] = 'BR-ELSE' WHERE [ItemCode] = 'BR-BOTTLE'",
            "75", "10001", "There is not enough stock of 'BR-BOTTLE' to perform the issue (location 'BR-PL1', needed 40, available 0).")]
        public void ReceiptThatCannotBeProducedConfirmsNWithMessage(string receipt, string setupSql, string available, string errorNumber, string message)
        {
            using (var db = new TestDatabase(true))
            using (var conn = db.Open())
            {
                if (setupSql != null) conn.ExecuteNonQuery(setupSql);
                string file = PrepareReceipt(db, conn, receipt);
                // Unlike the first test, this calls the provider's import directly on the file
                // with the test connection, not through the robot.
                new TordeniaProductionReceiptProvider(conn).ImportProductionReceipt(file);

                XmlDocument confirmation = ReadConfirmation(file);
                Assert.Equal("N", Field(confirmation, "Successful"));
                Assert.Equal(available, Field(confirmation, "AvailableToProduce"));
                Assert.Equal(errorNumber, Field(confirmation, "ErrorNumber"));
                Assert.Equal(message, Field(confirmation, "ErrorMessage"));
                // The three counts must add up to 0: a refused receipt leaves no row in OIGE or
                // OIGN and no locked logistic unit. This holds even in the last row, where the
                // quantity check passed and only the issue failed.
                Assert.Equal(0L, Convert.ToInt64(conn.ExecuteScalar("SELECT (SELECT COUNT(*) FROM [OIGE]) + (SELECT COUNT(*) FROM [OIGN]) + (SELECT COUNT(*) FROM [TORDENIA_LUID] WHERE [Locked] = 'Y')")));
            }
        }

        [Fact]
        public void AddUpdateScriptRegistersBothExtensionsAndUpdatesOnSecondRun()
        {
            // Main connects with its own hard-coded string (SBODemo_US_320): pointed at a test database.
            Type program = Assembly.Load("AddUpdateScript").GetType("AddUpdateScript.Program", true);
            FieldInfo connectionString = program.GetField("CONNECTION_STRING", BindingFlags.NonPublic | BindingFlags.Static);
            MethodInfo main = program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // The static field keeps its value for the whole process, so its value is saved here
            // and restored in the finally block. Otherwise later callers of Main in this process
            // would keep this test database's string.
            object original = connectionString.GetValue(null);
            using (var db = new TestDatabase())
            using (var conn = db.Open())
            {
                try
                {
                    connectionString.SetValue(null, db.ConnectionString);
                    main.Invoke(null, new object[] { new string[0] });
                    // Overwrites both registered rows so that the second run must update existing
                    // rows. The asserts below then show that no duplicates were added (still 2
                    // rows) and that the name was written back.
                    conn.ExecuteNonQuery("UPDATE [TORDENIA_EXT] SET [Name] = 'old', [Type] = 'old'");
                    main.Invoke(null, new object[] { new string[0] });
                }
                finally
                {
                    connectionString.SetValue(null, original);
                }

                Assert.Equal(2L, Convert.ToInt64(conn.ExecuteScalar("SELECT COUNT(*) FROM [TORDENIA_EXT]")));
                var extensions = new TordeniaExtensionProvider(conn);
                Assert.Equal("IBC", extensions.GetBO("WSB_BCC").ExtensionTypeCode);
                // The stored Type text must resolve through Type.GetType to the controller class
                // itself.
                Assert.Equal(typeof(BelviRioBarcodeController), Type.GetType(extensions.GetBO("WSB_BCC").Type));
                Assert.Equal("ISBOPRDR", extensions.GetBO("PRDRE-WS").ExtensionTypeCode);
                Assert.Equal("BelviRio - Production receipt interface", extensions.GetBO("PRDRE-WS").Name);
                Assert.Equal(typeof(SboProductionReceiptInterface), Type.GetType(extensions.GetBO("PRDRE-WS").Type));
            }
        }

        /// <summary>
        /// serialOnly chooses GetSerialNumber over GetScannedData. "GTIN;lot;serial" splits on
        /// semicolons, and an empty middle field gives an empty lot, not null. The GS1-128 row
        /// traces as ]C1, then AI 01 + 05412345678901, AI 10 + LOT42 ended by the group separator,
        /// then AI 21 + SN1. In the serial-only row GTIN and lot stay null, and the whole value,
        /// semicolon included, becomes the serial.
        /// </summary>
        [Theory]
        [InlineData(false, "05412345678901;L123;S999", "05412345678901", "L123", "S999")]
        [InlineData(false, "05412345678901;;S999", "05412345678901", "", "S999")]
        // Not three fields: GS1-128 parsing, or the serial number as it stands.
        [InlineData(false, "]C1010541234567890110LOT42\u001d21SN1", "05412345678901", "LOT42", "SN1")]
        [InlineData(true, "05412345678901;L123", null, null, "05412345678901;L123")]
        public void ScanWithRegisteredControllerFillsFields(bool serialOnly, string value, string gtin, string lot, string serial)
        {
            using (var db = new TestDatabase())
            using (var conn = db.Open())
            {
                // The controller is registered under the type code IBC, and the loader then
                // creates it by that code, so the test exercises the registry rather than
                // constructing the class.
                new TordeniaDbVersionUpdaterProvider(conn).AddUpdateExtension(BelviRioBarcodeController.IDs.ExtCode, "IBarcodeController - BelviRio", typeof(BelviRioBarcodeController), "IBC");
                IBarcodeController controller = TordeniaExtensionLoader.Create<IBarcodeController>(conn, "IBC");
                BarcodeContainer container = serialOnly ? controller.GetSerialNumber(value, null) : controller.GetScannedData(value, false, null);

                Assert.Equal(gtin, container.GS1DataObject.GTIN);
                Assert.Equal(lot, container.GS1DataObject.LotNumber);
                Assert.Equal(serial, container.SerialNumber);
            }
        }

        /// <summary>
        /// Registers the receipt interface, points the interface folders at a new input folder and
        /// the shared output folder, and writes the receipt there.
        /// </summary>
        private static string PrepareReceipt(TestDatabase db, SboConnection conn, string receiptBody)
        {
            // Each database gets its own input folder inside the shared output folder, and its
            // receipt is named PRD_<database>.xml. ReadConfirmation can then tell this test's
            // confirmation from others in the shared folder.
            string input = Path.Combine(s_outputFolder, db.Name);
            Directory.CreateDirectory(input);
            new TordeniaDbVersionUpdaterProvider(conn).AddUpdateExtension(SboProductionReceiptInterface.IDs.ExtCode, "BelviRio - Production receipt interface", typeof(SboProductionReceiptInterface), "ISBOPRDR");
            conn.ExecuteNonQuery("UPDATE [TORDENIA_CONF] SET [ConfigValue] = @p0 WHERE [Code] = 'IM_I_PTH'", input);
            conn.ExecuteNonQuery("UPDATE [TORDENIA_CONF] SET [ConfigValue] = @p0 WHERE [Code] = 'IM_O_PTH'", s_outputFolder);
            string file = Path.Combine(input, "PRD_" + db.Name + ".xml");
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ProductionReceipt>" + receiptBody + "</ProductionReceipt>");
            return file;
        }

        private static XmlDocument ReadConfirmation(string receiptFile)
        {
            // Loads every confirmation in the shared folder and matches its ImportedFileName
            // against the receipt's file name without its folder. If none matches, it throws
            // XunitException, which fails the test.
            foreach (string path in Directory.GetFiles(s_outputFolder, "PRD_CONF_*.XML"))
            {
                var document = new XmlDocument();
                document.Load(path);
                if (Field(document, "ImportedFileName") == Path.GetFileName(receiptFile)) return document;
            }
            throw new Xunit.Sdk.XunitException("No confirmation for " + receiptFile);
        }

        private static string Field(XmlDocument document, string name)
        {
            // An element that is absent gives null from the indexer and so a
            // NullReferenceException, which also fails the test. Values are trimmed, so whitespace
            // around them in the confirmation does not matter.
            return document.DocumentElement[name].InnerText.Trim();
        }
    }
}
