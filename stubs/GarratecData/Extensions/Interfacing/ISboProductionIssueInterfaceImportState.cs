// Stand-in for the warehouse add-on: what a production issue interface reports to the interface monitor.
namespace Fensanix.Sbo.Garratec.Data.Extensions.Interfacing
{
    public interface ISboProductionIssueInterfaceImportState
    {
        /// <summary>
        /// A job starts; its name is shown in the monitor (null keeps the name of a resubmitted job).
        /// </summary>
        void StartProcessing(string fileName);

        /// <summary>
        /// The job ended: a summary with the document it made, or an error with its message.
        /// </summary>
        void StopProcessing(TordeniaInterfaceMonitorProcessType processType, string message, int? docEntry);
    }
}
