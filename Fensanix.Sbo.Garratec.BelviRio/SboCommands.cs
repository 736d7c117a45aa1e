/*
 * Builds SQL text for the production receipt import, using SqlCommandHelper to escape names and
 * format values. GetProductionOrderInfo selects one production order by document number with its
 * keys, item, production line field, type, and the output location of its production line.
 * GetProductsFromProductionOrder lists the distinct inventory items on an order's lines under the
 * product dataset's column names. Both return plain strings that the import runs through
 * SboRecordsetHelper.
 */
using System.Linq;
using System.Text;
using Fensanix.Foundation.Data.SqlClient;
using System.Globalization;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SlimScreen.Interfaces.Definitions;

namespace Fensanix.Sbo.Garratec.BelviRio
{
    public static class SboCommands
    {
        /// <summary>
        /// Returns the columns ImportProductionReceipt reads back. The LEFT JOIN keeps the order
        /// when no production line record has the code stored on it, and the output location is
        /// then null. The document number is written as a literal formatted with the invariant
        /// culture.
        /// </summary>
        internal static string GetProductionOrderInfo(int docNum, CultureInfo dbCultureInfo)
        {
            StringBuilder text = new StringBuilder();
            text.Append("SELECT DISTINCT ");
            SqlCommandHelper.AddTableColumnName(text, SboCommonConsts.TAB_PRODUCTION_ORDER, SboCommonConsts.COL_DOC_ENTRY);
            text.Append(", ");
            SqlCommandHelper.AddTableColumnName(text, SboCommonConsts.TAB_PRODUCTION_ORDER, SboCommonConsts.COL_DOC_NUM);
            text.Append(", ");
            SqlCommandHelper.AddTableColumnName(text, SboCommonConsts.TAB_PRODUCTION_ORDER, SboCommonConsts.COL_ITEM_CODE);
            text.Append(", ");
            SqlCommandHelper.AddTableColumnName(text, SboCommonConsts.TAB_PRODUCTION_ORDER, IMConsts.COL_U_TORDENIA_PLCD);
            text.Append(", ");
            SqlCommandHelper.AddTableColumnName(text, SboCommonConsts.TAB_PRODUCTION_ORDER, SboCommonConsts.COL_TYPE);
            text.Append(", ");
            SqlCommandHelper.AddTableColumnName(text, IMConsts.TAB_TORDENIA_OSPL, IMConsts.COL_OUTPUT_LOCATION_CODE);
            // The line breaks only make the generated SQL easier to read.
            text.Append("\r\n FROM ");
            text.Append(SqlCommandHelper.EscapeTableName(SboCommonConsts.TAB_PRODUCTION_ORDER));
            text.Append("\r\n LEFT JOIN ");
            text.Append(SqlCommandHelper.EscapeTableName(IMConsts.TAB_TORDENIA_OSPL));
            text.Append(" ON ");
            SqlCommandHelper.AddTableColumnName(text, IMConsts.TAB_TORDENIA_OSPL, IMConsts.COL_CODE);
            text.Append(" = ");
            SqlCommandHelper.AddTableColumnName(text, SboCommonConsts.TAB_PRODUCTION_ORDER, IMConsts.COL_U_TORDENIA_PLCD);
            text.Append("\r\n WHERE  ");
            SqlCommandHelper.AddTableColumnName(text, SboCommonConsts.TAB_PRODUCTION_ORDER, SboCommonConsts.COL_DOC_NUM);
            text.Append(" = ");
            text.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docNum, CultureInfo.InvariantCulture));
            return text.ToString();
        }

        /// <summary>
        /// Filters by document entry rather than document number and keeps only items flagged as
        /// inventory items. DISTINCT collapses an item that appears on several order lines into one
        /// row. Rows are ordered by the items' COL_U_TORDENIA_CUDE column, which is also returned
        /// as the product description.
        /// </summary>
        public static string GetProductsFromProductionOrder(int productionOrderDocEntry)
        {
            StringBuilder text = new StringBuilder();
            text.Append("SELECT DISTINCT ");
            text.Append(SqlCommandHelper.EscapeColumnName(SboCommonConsts.TAB_ITEMS));
            text.Append(".");
            text.Append(SqlCommandHelper.EscapeColumnName(SboCommonConsts.COL_ITEM_CODE));
            text.Append(" AS ");
            // Aliased to the product dataset's column name, so the import reads the code back by
            // PRODUCT_CODE.Name.
            text.Append(Fensanix.Foundation.SlimScreen.Interfaces.Definitions.KnownDataSets.ProductDataSet.Columns.PRODUCT_CODE.Name);
            text.Append(", ");
            text.Append(SqlCommandHelper.EscapeColumnName(SboCommonConsts.TAB_ITEMS));
            text.Append(".");
            text.Append(SqlCommandHelper.EscapeColumnName(SboCommonConsts.COL_U_TORDENIA_CUDE));
            text.Append(" AS ");
            text.Append(Fensanix.Foundation.SlimScreen.Interfaces.Definitions.KnownDataSets.ProductDataSet.Columns.PRODUCT_DESCRIPTION.Name);
            text.Append(" FROM ");
            text.Append(SqlCommandHelper.EscapeTableName(SboCommonConsts.TAB_ITEMS));
            text.Append(" INNER JOIN ");
            text.Append(SqlCommandHelper.EscapeTableName(SboCommonConsts.TAB_PRODUCTION_ORDER_LINES));
            text.Append(" ON ");
            text.Append(SqlCommandHelper.EscapeTableName(SboCommonConsts.TAB_PRODUCTION_ORDER_LINES));
            text.Append(".");
            text.Append(SqlCommandHelper.EscapeTableName(SboCommonConsts.COL_ITEM_CODE));
            text.Append(" = ");
            text.Append(SqlCommandHelper.EscapeTableName(SboCommonConsts.TAB_ITEMS));
            text.Append(".");
            text.Append(SqlCommandHelper.EscapeTableName(SboCommonConsts.COL_ITEM_CODE));
            text.Append(" WHERE ");
            SqlCommandHelper.AddTableColumnName(text, SboCommonConsts.TAB_PRODUCTION_ORDER_LINES, SboCommonConsts.COL_DOC_ENTRY);
            text.Append(" = ");
            text.Append(SqlCommandHelper.FormatAndEscapeColumnValue(productionOrderDocEntry, CultureInfo.InvariantCulture));
            text.Append(" AND ");
            text.Append(SqlCommandHelper.EscapeColumnName(SboCommonConsts.TAB_ITEMS));
            text.Append(".");
            text.Append(SqlCommandHelper.EscapeColumnName(SboCommonConsts.COL_INVENTORY_ITEM));
            text.Append(" = ");
            // The inventory flag is compared with the VAL_YES constant formatted as a literal.
            text.Append(SqlCommandHelper.FormatAndEscapeColumnValue(SboCommonConsts.VAL_YES, CultureInfo.InvariantCulture));
            text.Append(" ORDER BY ");
            text.Append(SqlCommandHelper.EscapeColumnName(SboCommonConsts.TAB_ITEMS));
            text.Append(".");
            text.Append(SqlCommandHelper.EscapeColumnName(SboCommonConsts.COL_U_TORDENIA_CUDE));
            return text.ToString();
        }
    }
}
