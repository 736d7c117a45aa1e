/*
 * Holds one sort key: a column name and a direction flag. The parameterless constructor leaves the
 * column null and the direction ascending. The class is marked Serializable, and both values can
 * be set after construction.
 */
using System;

namespace Fensanix.Foundation.Wwf.Activities
{
    [Serializable]
    public class OrderByParameter
    {
        private string m_columnName;
        private bool m_descending;


        #region Constructors

        public OrderByParameter()
        {
        }

        public OrderByParameter(string columnName, bool descending)
        {
            m_descending = descending;
            m_columnName = columnName;
        }

        #endregion

        #region Properties

        public bool Descending
        {
            get { return m_descending; }
            set { m_descending = value; }
        }

        public string ColumnName
        {
            get { return m_columnName; }
            set { m_columnName = value; }
        }

        #endregion
    }
}
