namespace Fensanix.Foundation.Wwf.Activities
{
    using System.Workflow.ComponentModel;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Collections;
    using System.Drawing;
    using Fensanix.Foundation.Diagnostics;

    /// <summary>
    /// ProcessMessageActivity designer.
    /// </summary>
    public class ProcessMessageActivityDesigner : CaseActivityDesigner
    {
        /// <summary>
        /// Gets an image that represents the activity.
        /// </summary>
        public override Image Image
        {
            get
            {
                // Uses the same icon as the wait-for-message designer.
                return Fensanix.Foundation.Drawing.Resources.ImagePool.Mail;
            }
            protected set
            {
                base.Image = value;
            }
        }

        /// <summary>
        /// Intercepts the activity property descriptors to set the custom name based on the processitem
        /// </summary>
        /// <param name="properties">IDictionary containing the PropertyDescriptor's for the workflow</param>
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            ProcessMessageActivity processMessageActivity = this.Activity as ProcessMessageActivity;

            // Throws a null reference if this designer is attached to an activity that is not a
            // ProcessMessageActivity.
            processMessageActivity.GetPropertyDescriptors(properties);
        }

        /// <summary>
        /// After an activity has been changed make sure the property window is refreshed. This makes sure dynamically added properties are shown.
        /// </summary>
        /// <param name="e">The <see cref="System.Workflow.ComponentModel.Design.ActivityChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnActivityChanged(System.Workflow.ComponentModel.Design.ActivityChangedEventArgs e)
        {
            base.OnActivityChanged(e);

            // Refresh makes the property grid ask for descriptors again so newly added dynamic
            // properties appear.
            TypeDescriptor.Refresh(e.Activity);
        }
    }
}
