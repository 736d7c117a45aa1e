// Stand-in for the warehouse add-on: the order free stock is listed in.
namespace Fensanix.Sbo.Garratec.Data.SearchParams
{
    public enum FreeStockOrderBy
    {
        /// <summary>
        /// First expiring first (stock without a best before date last), then by location, logistic
        /// unit, batch and quality status.
        /// </summary>
        BestBeforeDateAscStorageLocationAscLogUnitIdentKeyAscBatchNumberAscQualityStatusAsc
    }
}
