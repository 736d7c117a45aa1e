namespace Fensanix.Foundation.Data.Sbo.BusinessObjects
{
    /// <summary>
    /// A workflow script (TORDENIA_WFSC): C# source the add-on runs in the given execution mode.
    /// </summary>
    public class TordeniaWorkflowScript
    {
        public int InternalKey { get; set; }
        public string Name { get; set; }
        public string ExecutionType { get; set; }
        public string Source { get; set; }
    }
}
