using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation.Data.Sbo.Utilities
{
    /// <summary>
    /// The rows of a query, read one after another.
    /// </summary>
    public interface ISboRecordset : IDisposable
    {
        bool EoF { get; }
        void MoveFirst();
        void MoveNext();
        T GetTypedValue<T>(string columnName);
    }

    public static class SboRecordsetHelper
    {
        /// <summary>
        /// Runs the query (values @p0, @p1, ... from the parameters) and reads all its rows.
        /// </summary>
        public static ISboRecordset RunQuery(ILog log, string query, TordeniaDbConnection conn, params object[] parameters)
        {
            if (log.IsDebugEnabled) log.DebugFormat("RunQuery -- {0}", query);
            using (DbCommand command = conn.CreateCommand(query, parameters))
            using (DbDataReader reader = command.ExecuteReader())
            {
                var recordset = new Recordset();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    recordset.Columns[reader.GetName(i)] = i;
                }
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    recordset.Rows.Add(row);
                }
                return recordset;
            }
        }

        /// <summary>
        /// The value converted to T (invariant culture); null or NULL gives default(T).
        /// </summary>
        internal static T ConvertTo<T>(object value)
        {
            if (value == null || value == DBNull.Value) return default(T);
            if (value is T) return (T)value;
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private class Recordset : ISboRecordset
        {
            public readonly Dictionary<string, int> Columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            public readonly List<object[]> Rows = new List<object[]>();
            private int m_position;

            public bool EoF
            {
                get { return m_position >= Rows.Count; }
            }

            public void MoveFirst()
            {
                m_position = 0;
            }

            public void MoveNext()
            {
                m_position++;
            }

            /// <summary>
            /// The column's value in the current row converted to T; NULL gives default(T).
            /// </summary>
            public T GetTypedValue<T>(string columnName)
            {
                return ConvertTo<T>(Rows[m_position][Columns[columnName]]);
            }

            public void Dispose()
            {
                Rows.Clear();
            }
        }
    }
}
