#region Using

using System.Collections;
using System.Workflow.ComponentModel.Design;
using System.ComponentModel.Design;
using System.ComponentModel;

#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// Shows the activity's dynamic properties in the property grid and refreshes them when the
    /// activity changes.
    /// </summary>
    public class DynamicPropertyActivityDesigner : BaseActivityDesigner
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
            DynamicPropertyActivity activity = (Activity as DynamicPropertyActivity);

            // Append the dynamic properties to the list of properties
            activity.GetPropertyDescriptors(properties);
        }

        /// <summary>
        /// Called by the Framework when the activity has changed
        /// </summary>
        protected override void OnActivityChanged(ActivityChangedEventArgs e)
        {
            // Perform the defauls action
            base.OnActivityChanged(e);

            // Make sure all properties of the activity are refreshed in the PropertyGrid
            TypeDescriptor.Refresh(e.Activity);
        }

        #endregion
    }
}
