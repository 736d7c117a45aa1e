/*
 * Builds SQL text for route, picklist and production-order lookups. Each method assembles the
 * statement in a StringBuilder, using SqlCommandHelper for escaped table and column names and for
 * literal values formatted with the invariant culture. The route and picklist queries share the
 * picklist status filter 'K', 'L', 'E', so a route that passes GetPackedRoute is matched with the
 * picklists that GetPackedPickListsForRoute returns.
 */
using System;
using System.Globalization;
using System.Text;
using Fensanix.Foundation.Data.SqlClient;

namespace Fensanix.Sbo.Garratec.PriteDor {
	/// <summary>
	/// Provides the queries that are used by this assembly.
	/// </summary>
	public static class SboCommands {
		#region Internal commands

		#region Route queries
		/// <summary>
		/// Gets the query to select the packed routes from the database that is valid by date and passes the configured conditions.
		/// </summary>
		/// <param name="allowLoadingLogUnitsOnNotFullPackedPicklists">should log unit build process be switched off by TORDENIA_RTHE that has not been fully packed</param>
		/// <returns>The query</returns>
		internal static String GetPackedRoute(Int32 routeEntry, Boolean allowLoadingLogUnitsOnNotFullPackedPicklists, CultureInfo dbCultureInfo) {
			// The route header is joined to its picklist headers. This repeats each route once per
			// picklist, and SELECT DISTINCT collapses the repeats back to one row. Because
			// DocEntry is also fixed to routeEntry, the result has at most one row, so callers
			// only need to test for end of data.
			StringBuilder queryBuilder = new StringBuilder();

			queryBuilder.Append("SELECT DISTINCT ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_RTHE", "DocEntry");
			queryBuilder.Append(", ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_RTHE", "RouteDate");
			queryBuilder.Append(", ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_RTHE", "TemplateCode");
			queryBuilder.Append(", ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_RTHE", "Description");

			queryBuilder.Append("\r\n");

			queryBuilder.Append(" FROM ");
			queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_RTHE"));

			queryBuilder.Append("\r\n");
			queryBuilder.Append(" INNER JOIN ");
			queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_PLHE"));
			queryBuilder.Append(" ON ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLHE", "RouteKey");
			queryBuilder.Append(" = ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_RTHE", "DocEntry");

			// The left join chains open picklist lines (LineStatus 'O', PickListLineStatus 'K')
			// through TORDENIA_LPLM and TORDENIA_MVLI to the destination logistic unit in
			// TORDENIA_LUID. It exists only so that the OR branch of the WHERE clause below can
			// test ReadyForShipping.
			if (allowLoadingLogUnitsOnNotFullPackedPicklists) {
				queryBuilder.AppendFormat("\r\n LEFT JOIN (  {0}", SqlCommandHelper.EscapeTableName("TORDENIA_PLLI"));
				queryBuilder.AppendFormat("\r\n    INNER JOIN {0}", SqlCommandHelper.EscapeTableName("TORDENIA_LPLM"));
				queryBuilder.AppendFormat(" ON {0} = {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_LPLM","PickListDocEntry"), SqlCommandHelper.EscapeTableColumnName("TORDENIA_PLLI","DocEntry"));
				queryBuilder.AppendFormat(" AND {0} = {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_LPLM", "PickListLineNum"), SqlCommandHelper.EscapeTableColumnName("TORDENIA_PLLI", "LineNum"));

				queryBuilder.AppendFormat("\r\n    INNER JOIN {0}", SqlCommandHelper.EscapeTableName("TORDENIA_MVLI"));
				queryBuilder.AppendFormat(" ON {0} = {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_MVLI", "DocEntry"), SqlCommandHelper.EscapeTableColumnName("TORDENIA_LPLM", "MoveDocEntry"));
				queryBuilder.AppendFormat(" AND {0} = {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_MVLI", "LineNum"), SqlCommandHelper.EscapeTableColumnName("TORDENIA_LPLM", "MoveLineNum"));

				queryBuilder.AppendFormat("\r\n    INNER JOIN {0}", SqlCommandHelper.EscapeTableName("TORDENIA_LUID"));
				queryBuilder.AppendFormat(" ON {0} = {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_LUID", "InternalKey"), SqlCommandHelper.EscapeTableColumnName("TORDENIA_MVLI", "DestLogUnitIdentKey"));

				// The nested inner joins sit inside the parentheses, so a picklist line without a
				// full chain down to TORDENIA_LUID yields NULLs instead of dropping the route row.
				queryBuilder.AppendFormat("\r\n ) ON {0} = {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_PLLI", "DocEntry"), SqlCommandHelper.EscapeTableColumnName("TORDENIA_PLHE", "DocEntry"));
				queryBuilder.AppendFormat(" AND {0} = {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_PLLI", "LineStatus"), SqlCommandHelper.FormatAndEscapeColumnValue('O', CultureInfo.InvariantCulture));
				queryBuilder.AppendFormat(" AND {0} = {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_PLLI", "PickListLineStatus"), SqlCommandHelper.FormatAndEscapeColumnValue('K', CultureInfo.InvariantCulture));
			}

			queryBuilder.Append("\r\n");
			// This opening parenthesis pairs with the one closed after the optional OR branch.
			// Without the pair, the AND filters that follow would bind only to the OR side.
			queryBuilder.Append(" WHERE ( ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLHE", "PickListStatus");
			queryBuilder.Append(" IN ( ");
			queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('K', CultureInfo.InvariantCulture));
			queryBuilder.Append(", ");
			queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('L', CultureInfo.InvariantCulture));
			queryBuilder.Append(", ");
			queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('E', CultureInfo.InvariantCulture));
			queryBuilder.Append(")");

			// Picklists with status 'I' or 'T' qualify only through a linked logistic unit marked
			// 'Y'. Rows where the left join found no unit carry NULL and fail this test.
			if (allowLoadingLogUnitsOnNotFullPackedPicklists) {
				queryBuilder.AppendFormat(" OR ( {0} IN ( {1}, {2} )", SqlCommandHelper.EscapeTableColumnName("TORDENIA_PLHE", "PickListStatus"), SqlCommandHelper.FormatAndEscapeColumnValue('I', CultureInfo.InvariantCulture), SqlCommandHelper.FormatAndEscapeColumnValue('T', CultureInfo.InvariantCulture));
				queryBuilder.AppendFormat(" AND {0}  = {1} )", SqlCommandHelper.EscapeTableColumnName("TORDENIA_LUID", "ReadyForShipping"), SqlCommandHelper.FormatAndEscapeColumnValue("Y", CultureInfo.InvariantCulture));
			}

			queryBuilder.Append(" )");

			// These filters apply to every matched row: the route must not be canceled, must have
			// DocStatus 'O', and must be the requested route.
			queryBuilder.Append(" AND ");
			queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_RTHE"));
			queryBuilder.Append(".");
			queryBuilder.Append(SqlCommandHelper.EscapeColumnName("Canceled"));
			queryBuilder.Append(" = ");
			queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue("N", CultureInfo.InvariantCulture));

			queryBuilder.Append(" AND ");
			queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_RTHE"));
			queryBuilder.Append(".");
			queryBuilder.Append(SqlCommandHelper.EscapeColumnName("DocStatus"));
			queryBuilder.Append(" = ");
			queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('O', CultureInfo.InvariantCulture));

			queryBuilder.Append(" AND ");
			queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_RTHE"));
			queryBuilder.Append(".");
			queryBuilder.Append(SqlCommandHelper.EscapeColumnName("DocEntry"));
			queryBuilder.Append(" = ");
			queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue(routeEntry, CultureInfo.InvariantCulture));

			// The strict mode adds two exclusions in place of the logistic-unit branch.
			if (allowLoadingLogUnitsOnNotFullPackedPicklists == false) {
				queryBuilder.Append("\r\n");
				queryBuilder.Append(" AND ");
				queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_RTHE"));
				queryBuilder.Append(".");
				queryBuilder.Append(SqlCommandHelper.EscapeColumnName("DocEntry"));
				queryBuilder.Append(" NOT IN (");

				// Excludes the route if any of its picklists has a status outside 'K', 'L', 'E',
				// 'S', 'C', 'F'.
				queryBuilder.Append(" SELECT ");
				SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLHE", "RouteKey");
				queryBuilder.Append(" FROM ");
				queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_PLHE"));
				queryBuilder.Append(" WHERE ");
				SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLHE", "PickListStatus");
				queryBuilder.Append(" NOT IN ( ");
				queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('K', CultureInfo.InvariantCulture));
				queryBuilder.Append(", ");
				queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('L', CultureInfo.InvariantCulture));
				queryBuilder.Append(", ");
				queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('E', CultureInfo.InvariantCulture));
				queryBuilder.Append(", ");
				queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('S', CultureInfo.InvariantCulture));
				queryBuilder.Append(", ");
				queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('C', CultureInfo.InvariantCulture));
				queryBuilder.Append(", ");
				queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('F', CultureInfo.InvariantCulture));
				queryBuilder.Append(") AND ");
				SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLHE", "RouteKey");
				// The IS NOT NULL filter keeps NULL out of the subquery result. A NULL in a NOT IN
				// list makes the comparison unknown for every route, which would exclude them all.
				queryBuilder.Append(" IS NOT NULL )");

				// Excludes the route if it still has an open picklist proposal in TORDENIA_PLPH
				// that no open picklist refers to.
				queryBuilder.Append("\r\n");
				queryBuilder.Append(" AND ");
				queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_RTHE"));
				queryBuilder.Append(".");
				queryBuilder.Append(SqlCommandHelper.EscapeColumnName("DocEntry"));
				queryBuilder.Append(" NOT IN (");

				queryBuilder.Append(" SELECT ");
				SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLPH", "RouteLineDocEntry");
				queryBuilder.Append(" FROM ");
				queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_PLPH"));
				queryBuilder.Append(" WHERE ");
				SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLPH", "DocEntry");
				queryBuilder.Append(" NOT IN ( ");

				queryBuilder.Append(" SELECT ");
				SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLHE", "PickListProposalEntry");
				queryBuilder.Append(" FROM ");
				queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_PLHE"));
				queryBuilder.Append(" WHERE ");
				SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLHE", "DocStatus");
				queryBuilder.Append(" = ");
				queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue("O", CultureInfo.InvariantCulture));

				queryBuilder.Append(") AND ");
				// The same NULL guard as above, applied to the proposal's route reference.
				SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLPH", "RouteLineDocEntry");
				queryBuilder.Append(" IS NOT NULL ");

				queryBuilder.Append(" AND ");
				SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLPH", "DocStatus");
				queryBuilder.Append(" = ");
				queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue("O", CultureInfo.InvariantCulture));

				queryBuilder.Append(" ) ");
			}

			queryBuilder.Append("\r\n");

			// Because this query can return at most one row, the ordering matters only when the
			// same builder pattern is reused without the DocEntry filter.
			queryBuilder.Append(" ORDER BY ");
			queryBuilder.Append(SqlCommandHelper.EscapeColumnName("RouteDate"));
			queryBuilder.Append(", ");
			queryBuilder.Append(SqlCommandHelper.EscapeColumnName("DocEntry"));

			return queryBuilder.ToString();
		}

		/// <summary>
		/// Gets the packed picklists for a route
		/// </summary>
		/// <returns>The query</returns>
		internal static String GetPackedPickListsForRoute(Int32 routeEntry, CultureInfo dbCultureInfo) {
			// Returns one row per packed picklist of the route, together with the ShippingID of
			// its proposal. OnReleaseOfRouteController groups the picklists by that ShippingID.
			StringBuilder queryBuilder = new StringBuilder();

			queryBuilder.Append("SELECT DISTINCT ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLHE", "DocEntry");

			queryBuilder.Append(", ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLHE", "CardCode");

			queryBuilder.Append(", ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLPH", "ShippingID");

			queryBuilder.Append("\r\n");

			queryBuilder.Append(" FROM ");
			queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_PLHE"));

			queryBuilder.Append("\r\n");
			// With an inner join, a picklist that has no matching proposal row is left out, and so
			// is never shipped.
			queryBuilder.Append(" INNER JOIN ");
			queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_PLPH"));
			queryBuilder.Append(" ON ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLPH", "DocEntry");
			queryBuilder.Append(" = ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLHE", "PickListProposalEntry");

			queryBuilder.Append("\r\n");
			// This is the same status set as the main filter of GetPackedRoute, so the route check
			// and this picklist list agree on what counts as packed.
			queryBuilder.Append(" WHERE ( ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "TORDENIA_PLHE", "PickListStatus");
			queryBuilder.Append(" IN ( ");
			queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('K', CultureInfo.InvariantCulture));
			queryBuilder.Append(", ");
			queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('L', CultureInfo.InvariantCulture));
			queryBuilder.Append(", ");
			queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue('E', CultureInfo.InvariantCulture));
			queryBuilder.Append(")");

			queryBuilder.Append(" )");


			// Only picklists whose RouteKey equals routeEntry are returned. The value is formatted
			// with the invariant culture.
			queryBuilder.Append(" AND ");
			queryBuilder.Append(SqlCommandHelper.EscapeTableName("TORDENIA_PLHE"));
			queryBuilder.Append(".");
			queryBuilder.Append(SqlCommandHelper.EscapeColumnName("RouteKey"));
			queryBuilder.Append(" = ");
			queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue(routeEntry, CultureInfo.InvariantCulture));

			queryBuilder.Append("\r\n");

			// Within each ShippingID group, picklists are added in CardCode then DocEntry order,
			// because the caller appends them as rows arrive.
			queryBuilder.Append(" ORDER BY ");
			queryBuilder.Append(SqlCommandHelper.EscapeColumnName("CardCode"));
			queryBuilder.Append(", ");
			queryBuilder.Append(SqlCommandHelper.EscapeColumnName("DocEntry"));

			return queryBuilder.ToString();
		}
		#endregion

		#region ProductionOrder queries
		/// <summary>
		/// Get production order info based on DocNum.
		/// </summary>
		/// <returns>The query</returns>
		internal static String GetProductionOrderInfo(Int32 docNum, CultureInfo dbCultureInfo) {
			// Looks up a production order by its DocNum, not its DocEntry, and returns its item
			// code and the item name from OITM.
			StringBuilder queryBuilder = new StringBuilder();

			queryBuilder.Append("SELECT DISTINCT ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "OWOR", "DocEntry");
			queryBuilder.Append(", ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "OWOR", "DocNum");
			queryBuilder.Append(", ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "OWOR", "ItemCode");
			queryBuilder.Append(", ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "OITM", "ItemName");

			queryBuilder.Append("\r\n");

			queryBuilder.Append(" FROM ");
			queryBuilder.Append(SqlCommandHelper.EscapeTableName("OWOR"));

			queryBuilder.Append("\r\n");
			// Because of the inner join, an order whose ItemCode has no OITM row returns nothing.
			queryBuilder.Append(" INNER JOIN ");
			queryBuilder.Append(SqlCommandHelper.EscapeTableName("OITM"));
			queryBuilder.Append(" ON ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "OWOR", "ItemCode");
			queryBuilder.Append(" = ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "OITM", "ItemCode");


			queryBuilder.Append("\r\n");
			// DocNum is matched with equality only. If several orders share a DocNum, each of them
			// comes back as a row.
			queryBuilder.Append(" WHERE  ");
			SqlCommandHelper.AddTableColumnName(queryBuilder, "OWOR", "DocNum");
			queryBuilder.Append(" = ");
			queryBuilder.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docNum, CultureInfo.InvariantCulture));

			return queryBuilder.ToString();
		}
		#endregion

		#endregion
	}
}
