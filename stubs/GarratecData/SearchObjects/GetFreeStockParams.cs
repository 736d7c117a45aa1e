// Stand-in for the warehouse add-on: what a free stock search looks for.
using System.Collections.ObjectModel;
using Fensanix.Sbo.Garratec.Data.SearchParams;

namespace Fensanix.Sbo.Garratec.Data.SearchObjects
{
    public class GetFreeStockParams
    {
        public string ItemCode;
        /// <summary>
        /// Only stock in these quality statuses; null for any.
        /// </summary>
        public Collection<string> QualityStatusCodes;
        /// <summary>
        /// Leaves out stock on lost-and-found locations.
        /// </summary>
        public bool ExcludeLostAndFound;
        public bool ExcludeDisallowedLocations;
        public bool OnlyFromBinLocation;
        public bool? IsPickLocation;
        public int? LogisticUnitIdentificationKey;
        public InventoryGroupingLevel GroupingLevel;
        public FreeStockOrderBy OrderBy;
    }
}
