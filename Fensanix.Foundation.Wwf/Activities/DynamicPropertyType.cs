using System;

namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// type of dynamic property
	/// </summary>
	public enum DynamicPropertyType
	{
        /// <summary>
        /// undefined runtime type to find out
        /// </summary>
        Undefined = 0,
		/// <summary>
		/// System.String
		/// </summary>
        SystemString,

		/// <summary>
		/// System.Int32
		/// </summary>
        SystemInt32
	}
}
