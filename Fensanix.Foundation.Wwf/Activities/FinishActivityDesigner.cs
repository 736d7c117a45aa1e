namespace Fensanix.Foundation.Wwf.Activities
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Workflow.ComponentModel.Design;
    using Fensanix.Foundation.Drawing;
    using Fensanix.Foundation.Drawing.Resources;

    /// <summary>
    /// FinsihActivity designer: The FinishActivity is represented with a stop sign to indicate the end.
    /// </summary>
    public class FinishActivityDesigner : TerminatorActivityDesigner
    {
        /// <summary>
        /// Gets or sets the image of the activity.
        /// </summary>
        /// <value>The image.</value>
        public override Image Image
        {
            get
            {
                // The getter always returns the stop image; the setter still stores to the base,
                // which this getter ignores.
                return ImagePool.MediaStop;
            }
            protected set
            {
                base.Image = value;
            }
        }
    }
}
