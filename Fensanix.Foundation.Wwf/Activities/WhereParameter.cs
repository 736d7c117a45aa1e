/*
 * Holds one condition of a data query: a column, a comparison operator, an operator for combining
 * it with other conditions, and a value. Before the query runs, GetDataSetActivity replaces Value
 * with the bound workflow value whenever PropertyName is set and that name is found among its
 * parameter bindings.
 */
#region Using
using System;
using System.Xml.Serialization;
using System.Workflow.ComponentModel;
using System.ComponentModel.Design;
#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// Marked serializable so that conditions can be stored with the activity that holds them.
    /// </summary>
    [Serializable]
    public class WhereParameter
    {
        #region Variables
        /// <summary>
        /// The property value, can also be a WorkflowProperty name that needs to be resolved
        /// </summary>
        private object m_value;

        private string m_columnName;
        private string m_propertyName;
        /// <summary>
        /// Both operators are kept as free-form strings, and nothing in this class checks their
        /// content.
        /// </summary>
        private string m_compareOperator;
        private string m_combineOperator;
        #endregion

        #region Accessors

        /// <summary>
        /// May be overwritten at execution time from a parameter binding, so a value set at design
        /// time is not always the one used.
        /// </summary>
        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// When this is null or empty, GetDataSetActivity leaves Value as it is.
        /// </summary>
        public string PropertyName
        {
            get { return m_propertyName; }
            set { m_propertyName = value; }
        }

        public string ColumnName
        {
            get { return m_columnName; }
            set { m_columnName = value; }
        }

        public string CompareOperator
        {
            get { return m_compareOperator; }
            set { m_compareOperator = value; }
        }

        public string CombineOperator
        {
            get
            {
                return m_combineOperator;
            }
            set
            {
                m_combineOperator = value;
            }
        }


        #endregion

    }
}
