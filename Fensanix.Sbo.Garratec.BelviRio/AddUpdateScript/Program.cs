/*
 * Registers two extension records in the database, each inside its own transaction scope that is
 * completed only after its work has run without throwing. The first scope opens a SQL connection
 * and passes it to the local insert-or-update helper for the barcode controller. The second scope
 * opens an SBO connection and lets the version updater provider register the production receipt
 * interface. Each extension is stored under the code constant its class exposes, together with a
 * display name, a type code and the type's name string. A second helper creates or loads a
 * workflow script by name and compiles its source from a file.
 */
using System;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Sbo.Garratec.Data.Providers;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;
using Fensanix.Foundation.Reflection;
using System.Transactions;

namespace AddUpdateScript
{
    class Program
    {
        #region private static string CONNECTION_STRING = ...

        /// <summary>
        /// Connection settings used by both connections in Main, so both registrations work against
        /// the same company and extra database.
        /// </summary>
        private static string CONNECTION_STRING = @"Server=localhost;CompanyDB=SBODemo_US_320;ExtraDb=TORDENIA_SBODemo_US_320;UseTrusted=False;DbUserName=sa;DbPassword=<DB_PASSWORD>;UserName=manager;Password=<PASSWORD>;Pooling=True;MinPoolSize=2;MaxPoolSize=10;ServerType=MSSQL2008;DBCultureInfo=en-US;LicenseServer=localhost:30000";                                 

        #endregion


        static void Main(string[] args)
        {
            // make sure all your DbProvider code compiles against the latest server lib
            using (TransactionScope ts = TordeniaDbConnection.GetNewTransactionScope())
            {
                using (TordeniaDbConnectionSql sqlConn = new TordeniaDbConnectionSql(CONNECTION_STRING))
                {
                    sqlConn.Open();
                    Console.WriteLine("Connection is open to database");

                    Console.WriteLine("Extensions");
                    // Registers the barcode controller under its own extension code with type code
                    // IBC. The helper turns the Type argument into the stored type name.
                    AddUpdateExtension(Fensanix.Sbo.Garratec.BelviRio.Generators.BarcodeController.BelviRioBarcodeController.IDs.ExtCode, "IBarcodeController - BelviRio", typeof(Fensanix.Sbo.Garratec.BelviRio.Generators.BarcodeController.BelviRioBarcodeController), "IBC", sqlConn);
                }

                //otherwise it won't be preserved
                ts.Complete();
            }
            // A second, independent scope. If the first registration throws, this one never runs.
            // If this one fails, the first scope has already been completed.
            using (TransactionScope ts = TordeniaDbConnection.GetNewTransactionScope())
            {
                using (SboConnection conn = new SboConnection(CONNECTION_STRING))
                {
                    conn.Open();
                    Console.WriteLine("Connection is open to database");
                    TordeniaDbVersionUpdaterProvider upgradeMaker = new TordeniaDbVersionUpdaterProvider(conn);
                    // Same kind of registration for the production receipt interface, but done by
                    // the version updater provider over the SBO connection rather than by the
                    // local helper.
                    upgradeMaker.AddUpdateExtension(Fensanix.Sbo.Garratec.BelviRio.Extensions.Interfacing.SboProductionReceiptInterface.IDs.ExtCode, "BelviRio - Production receipt interface", typeof(Fensanix.Sbo.Garratec.BelviRio.Extensions.Interfacing.SboProductionReceiptInterface), "ISBOPRDR");
                }

                //otherwise it won't be preserved
                ts.Complete();
            }
            Console.WriteLine("Done ...");
        }

        #region private static void AddUpdateExtension(...)

        /// <summary>
        /// Insert-or-update keyed by code. A missing record is created with that code. An existing
        /// record keeps its code and has its name, type code and type name overwritten. The loaded
        /// or new business object is disposed in every case, including when the add or update
        /// throws.
        /// </summary>
        private static void AddUpdateExtension(string code, string name, Type type, string extensionTypeCode, TordeniaDbConnectionSql conn)
        {
            TordeniaExtensionProvider extensionProvider = new TordeniaExtensionProvider(conn);
            TordeniaExtension extension = null;
            try
            {
                bool isNew = false;
                //is the extension already there?
                extension = extensionProvider.GetBO(code);
                if (extension == null)
                {
                    //must add it ...
                    isNew = true;
                    extension = extensionProvider.GetNewBO();
                    extension.Code = code;
                }
                extension.Name = name;
                extension.ExtensionTypeCode = extensionTypeCode;
                extension.Type = ReflectionHelper.GetTypeAndAssemblyName(type);
                if (isNew)
                {
                    extensionProvider.AddBO(extension);
                }
                else
                {
                    extensionProvider.UpdateBO(extension, false, false);
                }
            }
            finally
            {
                if (extension != null)
                {
                    extension.Dispose();
                }
            }
        }

        #endregion

        #region private static void AddUpdateWorkflowScript(...)

        /// <summary>
        /// Looks the workflow up by name. With no match, a new script with that name is added first
        /// and then configured. A match of object type TORDENIA_WFSC is loaded by its internal key.
        /// Any other object type leaves the script null, so nothing is changed for that name.
        /// </summary>
        private static void AddUpdateWorkflowScript(string executionType, string name, string sourceFilePath, TordeniaDbConnectionSql sqlConn)
        {
            TordeniaWorkflowProvider wfProv = new TordeniaWorkflowProvider(sqlConn);
            var wf = wfProv.GetWorkflowByName(name);
            TordeniaWorkflowScriptProvider wfScProv = new TordeniaWorkflowScriptProvider(sqlConn);
            TordeniaWorkflowScript wfSc = null;
            if (wf == null)
            {
                wfSc = wfScProv.GetNewBO();
                wfSc.Name = name;
                wfScProv.AddBO(wfSc);
            }
            else if (wf.ObjType == "TORDENIA_WFSC")
            {
                wfSc = wfScProv.GetBO(wf.InternalKey);
            }
            if (wfSc != null)
            {
                wfSc.ExecutionType = executionType;
                // Execution type is set before this call, so the script is loaded and compiled
                // with its new execution type.
                wfScProv.UpdateSourceFromFileAndCompile(wfSc, sourceFilePath, sqlConn);
            }
        }

        #endregion

    }
}
