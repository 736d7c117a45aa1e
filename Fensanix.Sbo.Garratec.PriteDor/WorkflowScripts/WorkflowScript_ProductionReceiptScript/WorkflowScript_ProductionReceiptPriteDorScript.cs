// Workflow script "ProductionReceiptPriteDorScript", execution mode HOOK_FLOW: the add-on runs it on
// the production receipt hook. AddUpdateData stores this source and compiles it against System*.dll
// and Fensanix.Foundation.dll; it is not compiled into the PriteDor library.
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Messages;

namespace Fensanix.Sbo.Garratec.PriteDor.WorkflowScripts
{
    public class ProductionReceiptPriteDorScript
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(ProductionReceiptPriteDorScript));

        /// <summary>
        /// Runs on the hook with the message the add-on hands over.
        /// </summary>
        public void Execute(Message message)
        {
            s_log.InfoFormat("Production receipt hook: {0} with {1} parameter(s)", message.Name, message.Parameters.Count);
        }
    }
}
