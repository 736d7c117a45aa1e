#region Using

using System.Collections;
using System.Workflow.ComponentModel.Design;
using System.ComponentModel.Design;

#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
    public class GetDataSetActivityDesigner : BaseActivityDesigner
    {
        #region Inherited methods

        /// <summary>
        /// Called by the Framework to filter the list of properties
        /// </summary>
        protected override void PreFilterProperties(IDictionary properties)
        {
            // Call inherited method
            base.PreFilterProperties(properties);

            // Throws a NullReferenceException if this designer is attached to an activity of any
            // other type.
            GetDataSetActivity activity = (Activity as GetDataSetActivity);

            // Append the dynamic properties to the list of properties
            activity.GetPropertyDescriptors(properties);
        }

        #endregion
    }
}
