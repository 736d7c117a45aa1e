namespace Fensanix.Foundation.Wwf.Activities
{
    using System;
    using Fensanix.Foundation.Diagnostics;

    /// <summary>
    /// Helper class to define custom properties. Useful for example for reporting.
    /// </summary>
    [Serializable]
    public class DynamicPropertyDeclaration
    {
        /// <summary>
        /// The type of the dynamic property.
        /// </summary>
        private DynamicPropertyType m_type;

        /// <summary>
        /// The name of the dynamic property.
        /// Not allowed to be empty.
        /// </summary>
        private string m_name;

        /// <summary>
        /// Gets or sets the name of the property.
        /// It is not allowed for the name to be an empty string (Although this might give unexpected results).
        /// </summary>
        /// <value>The name of the property.</value>
        public string Name
        {
            set
            {
                // No check is made here, so the empty-name rule stated above is not enforced by
                // this setter.
                this.m_name = value;
            }

            get
            {
                return this.m_name;
            }
        }

        /// <summary>
        /// Gets or sets the type of the property.
        /// </summary>
        /// <value>The type of the property.</value>
        public DynamicPropertyType Type
        {
            set
            {
                this.m_type = value;
            }

            get
            {
                return this.m_type;
            }
        }
    }
}
