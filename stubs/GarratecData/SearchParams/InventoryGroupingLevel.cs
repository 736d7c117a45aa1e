// Stand-in for the warehouse add-on: the level stock rows are listed at.
namespace Fensanix.Sbo.Garratec.Data.SearchParams
{
    public enum InventoryGroupingLevel
    {
        /// <summary>
        /// A row per location, logistic unit, item, batch and quality status.
        /// </summary>
        LogUnitIdentKeyQualityStatus
    }
}
