namespace Fensanix.Foundation.Wwf.Activities
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Workflow.ComponentModel.Design;
    using Fensanix.Foundation.Drawing;
    using Fensanix.Foundation.Drawing.Resources;

    /// <summary>
    /// A designer for the default activity: An activity with an unknown functionality.
    /// </summary>
    public class DefaultActivityDesigner : CaseActivityDesigner
    {
        /// <summary>
        /// Gets or sets the image of the default activity: A question mark.
        /// </summary>
        /// <value>The image.</value>
        public override Image Image
        {
            get
            {
                return ImagePool.Help2;
            }
            protected set
            {
                base.Image = value;
            }
        }
    }
}
