/*
 * Holds the item master, production order and production order line table names, the column names
 * queried in them, and the Y that SAP Business One stores in yes/no columns such as InvntItem.
 */
namespace Fensanix.Foundation.Data.Sbo
{
    /// <summary>
    /// Names of SAP Business One tables, columns and values.
    /// </summary>
    public static class SboCommonConsts
    {
        public const string TAB_ITEMS = "OITM";
        public const string TAB_PRODUCTION_ORDER = "OWOR";
        public const string TAB_PRODUCTION_ORDER_LINES = "WOR1";
        public const string COL_DOC_ENTRY = "DocEntry";
        public const string COL_DOC_NUM = "DocNum";
        public const string COL_ITEM_CODE = "ItemCode";
        public const string COL_TYPE = "Type";
        public const string COL_INVENTORY_ITEM = "InvntItem";
        public const string COL_U_TORDENIA_CUDE = "U_TORDENIA_CUDE";
        public const string VAL_YES = "Y";
    }
}
