// Stand-in for the warehouse add-on: how an interface job ended in the interface monitor (TORDENIA_IMON.ProcessType).
namespace Fensanix.Sbo.Garratec.Data
{
    public enum TordeniaInterfaceMonitorProcessType
    {
        /// <summary>
        /// The job was done; the monitor shows the document it made.
        /// </summary>
        Summary,

        /// <summary>
        /// The job failed; the monitor shows the message.
        /// </summary>
        Error
    }
}
