using System;
using System.Globalization;
using System.Text;

namespace Fensanix.Foundation.Data.SqlClient
{
    /// <summary>
    /// Builds SQL Server text: names in brackets, values as literals.
    /// </summary>
    public static class SqlCommandHelper
    {
        public static string EscapeTableName(string tableName)
        {
            return "[" + tableName.Replace("]", "]]") + "]";
        }

        public static string EscapeColumnName(string columnName)
        {
            return EscapeTableName(columnName);
        }

        public static string EscapeTableColumnName(string tableName, string columnName)
        {
            return EscapeTableName(tableName) + "." + EscapeColumnName(columnName);
        }

        public static void AddTableColumnName(StringBuilder queryBuilder, string tableName, string columnName)
        {
            queryBuilder.Append(EscapeTableColumnName(tableName, columnName));
        }

        /// <summary>
        /// A literal: text and characters quoted with ' doubled, numbers invariant, dates as
        /// 'yyyy-MM-dd HH:mm:ss', null as NULL.
        /// </summary>
        public static string FormatAndEscapeColumnValue(object value, CultureInfo cultureInfo)
        {
            if (value == null || value == DBNull.Value) return "NULL";
            if (value is string || value is char) return "'" + value.ToString().Replace("'", "''") + "'";
            if (value is bool) return (bool)value ? "1" : "0";
            if (value is DateTime) return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
