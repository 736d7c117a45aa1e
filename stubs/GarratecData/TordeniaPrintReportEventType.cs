// Stand-in for the warehouse add-on: the events reports are printed on (TORDENIA_PREP.EventType).
namespace Fensanix.Sbo.Garratec.Data
{
    public enum TordeniaPrintReportEventType
    {
        /// <summary>
        /// Stock was produced on a logistic unit.
        /// </summary>
        Produce
    }
}
