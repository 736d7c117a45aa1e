using System;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;

namespace Fensanix.Foundation.Data.Sbo.Providers
{
    /// <summary>
    /// Finds workflows by name; workflow scripts (TORDENIA_WFSC) are the kind stored here.
    /// </summary>
    public class TordeniaWorkflowProvider : SboProvider
    {
        public TordeniaWorkflowProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The workflow with the name, or null.
        /// </summary>
        public TordeniaWorkflow GetWorkflowByName(string name)
        {
            object key = Connection.ExecuteScalar("SELECT [InternalKey] FROM [TORDENIA_WFSC] WHERE [Name] = @p0", name);
            if (key == null) return null;
            return new TordeniaWorkflow { ObjType = "TORDENIA_WFSC", InternalKey = Convert.ToInt32(key), Name = name };
        }
    }
}
