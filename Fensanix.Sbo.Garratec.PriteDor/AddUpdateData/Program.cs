/*
 * Registers three extensions and three extension parameters, then installs one workflow script
 * compiled from a source file. Main does this in two separate transaction scopes, each completed
 * on its own. The first opens an SboConnection and feeds TordeniaDbVersionUpdaterProvider the
 * extension definitions. The second opens a TordeniaDbConnectionSql and calls
 * AddUpdateWorkflowScript. That method looks the workflow up by name and either creates a script
 * record or loads the existing one before compiling its source.
 */
using System;
using System.Transactions;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;
using Fensanix.Sbo.Garratec.Data.Providers;
using Fensanix.Foundation.Data.Sbo.Utilities;


namespace AddUpdateData
{
    class Program
    {
        /// <summary>
        /// The same settings string is passed to both the SboConnection in the first scope and the
        /// TordeniaDbConnectionSql in the second.
        /// </summary>
        public static string CONNECTION_STRING = "Server=localhost;CompanyDB=SBODemo_US_319;ExtraDb=TORDENIA_SBODemo_US_319;UseTrusted=False;DbUserName=sa;DbPassword=<db-password>;UserName=manager;Password=<password>;Pooling=True;MinPoolSize=2;MaxPoolSize=10;ServerType=MSSQL2008;DBCultureInfo=en-US;LicenseServer=localhost:30000";
        /// <summary>
        /// Prefixed to each script path handed to AddUpdateWorkflowScript; being relative, the
        /// resulting path depends on the directory the program is started from.
        /// </summary>
        private static string SCRIPT_ROOT = @"../WorkflowScripts";

        static void Main(string[] args)
        {
            // First scope covers only extension and parameter registration, so it is completed
            // before any workflow work starts.
            using (var transaction = SboConnection.GetNewTransactionScope())
            {
                using (var sboConn = new SboConnection(CONNECTION_STRING))
                {
                    sboConn.Open();
                    Console.WriteLine(@"Connection is open to database");
                    var nameProv = new TordeniaDbVersionUpdaterProvider(sboConn);

                    // The route controller extension gets no parameters, unlike the two interface
                    // extensions below.
                    nameProv.AddUpdateExtension("RELRO-GR", "PriteDor on release of route controller", typeof(Fensanix.Sbo.Garratec.PriteDor.Generators.OnReleaseOfRouteController.OnReleaseOfRouteController), "RR_C");
                    //Production issue interface extension
                    nameProv.AddUpdateExtension("PRDIS-GR", "PriteDor - Production Issue interface", typeof(Fensanix.Sbo.Garratec.PriteDor.Extensions.Interfacing.SboProductionIssueInterface), "ISBOPRDI");
                    // The third argument names the owning extension code, so each parameter
                    // follows the extension it belongs to.
                    nameProv.AddUpdateExtensionParameter("PRDIS-GR.IM_I_PTH", "Input path", "PRDIS-GR", "CONVSTR", "", "IM_I_PTH");

                    //Production receipt interface extension
                    nameProv.AddUpdateExtension("PRDRE-GR", "PriteDor - Production receipt interface", typeof(Fensanix.Sbo.Garratec.PriteDor.Extensions.Interfacing.SboProductionReceiptInterface), "ISBOPRDR");
                    // These two parameters are read back by
                    // SboProductionReceiptInterface.GetParams through the code ISBOPRDR; REP_K
                    // uses CONVINT because it is read there as an int, WPRNAME uses CONVSTR for a
                    // string.
                    nameProv.AddUpdateExtensionParameter("WPRNAME", "Windows printer name", "PRDRE-GR", "CONVSTR", "", "WPRNAME");
                    nameProv.AddUpdateExtensionParameter("REP_K", "Report key", "PRDRE-GR", "CONVINT", "", "REP_K");
                }

                transaction.Complete();
            }
            // Second, separate scope, so the workflow script work is completed independently of
            // the extension registration above.
            using (var transaction = SboConnection.GetNewTransactionScope())
            {
                using (var sqlConn = new TordeniaDbConnectionSql(CONNECTION_STRING))
                {
                    sqlConn.Open();
                    Console.WriteLine(@"Connection is open to database");
                    Console.WriteLine(@"Add workflows");
                    AddUpdateWorkflowScript("HOOK_FLOW",//Execution mode
                        @"ProductionReceiptPriteDorScript", //Name 
                        SCRIPT_ROOT + @"/WorkflowScript_ProductionReceiptScript/WorkflowScript_ProductionReceiptPriteDorScript.cs" //Source script fiile path     
                        , sqlConn);
                }

                transaction.Complete();

                Console.WriteLine(@"Done ...");
            }
        }

        /// <summary>
        /// Three cases by lookup result: no workflow of that name creates a new script record named
        /// after it; a workflow whose ObjType is "TORDENIA_WFSC" loads the script by its
        /// InternalKey; a workflow of any other ObjType leaves workflowScript null, so nothing is
        /// changed or compiled.
        /// </summary>
        private static void AddUpdateWorkflowScript(string executionType,
        string name, string sourceFilePath, TordeniaDbConnectionSql sqlConn)
        {
            TordeniaWorkflowProvider workflowProvider = new TordeniaWorkflowProvider(sqlConn);

            //Get a workflow by the Name
            TordeniaWorkflow workflow = workflowProvider.GetWorkflowByName(name);
            TordeniaWorkflowScriptProvider workflowScriptProvider = new TordeniaWorkflowScriptProvider(sqlConn);
            //Get or create Workflow
            TordeniaWorkflowScript workflowScript = null;
            if (workflow == null)
            {
                //The workflow does not exist in the database create it.
                workflowScript = workflowScriptProvider.GetNewBO();
                workflowScript.Name = name;
                // The new record is added with only its name set; execution type and source are
                // filled in by the block below.
                workflowScriptProvider.AddBO(workflowScript);
            }
            else if (workflow.ObjType == "TORDENIA_WFSC")
            {
                //The workflow does exist then update it.
                workflowScript = workflowScriptProvider.GetBO(workflow.InternalKey);
            }

            if (workflowScript != null)
            {
                // Set on both newly added and loaded scripts just before the source update and
                // compile call receives the object.
                workflowScript.ExecutionType = executionType;
                //Update source from file and compile it
                workflowScriptProvider.UpdateSourceFromFileAndCompile(workflowScript, sourceFilePath, sqlConn);
            }
        }
    }
}
