namespace Fensanix.Foundation.Wwf.Activities
{
    using System;
    using System.Collections.ObjectModel;
    using System.Data.SqlClient;

    /// <summary>
    /// Specifies a where parameter that is a combination of several other where parameters.
    /// </summary>
    [Serializable]
    public class WhereParameterCombination : WhereParameter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WhereParameterCombination"/> class.
        /// </summary>
        public WhereParameterCombination()
        {
        }

        /// <summary>
        /// The list of where parameters that are combined by this where parameter.
        /// </summary>
        public Collection<WhereParameter> WhereParameters
        {
            get
            {
                // The collection can be replaced wholesale, including with null; it starts as an
                // empty collection.
                return this.m_whereParameters;
            }
            set
            {
                this.m_whereParameters = value;
            }
        }

        /// <summary>
        /// A list of where parameters that are combined by this where parameter.
        /// </summary>
        private Collection<WhereParameter> m_whereParameters = new Collection<WhereParameter>();
    }
}
