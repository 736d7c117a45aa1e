namespace Fensanix.Foundation.Wwf.Activities
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Workflow.ComponentModel.Design;
    using Fensanix.Foundation.Drawing;
    using Fensanix.Foundation.Drawing.Resources;

    /// <summary>
    /// Wait For Message activity designer: The WaitForMessageActivity is represented with a Trapezium, and a message symbol.
    /// Combined with the SendMessage activity, this flows to the right.
    /// </summary>
    public class WaitForMessageActivityDesigner : BaseActivityDesigner
    {
        /// <summary>
        /// Gets the color set of the designer: Green indicates a flow to the right.
        /// </summary>
        protected override ColorSet ColorSet
        {
            get
            {
                // Green sets the waiting shape apart from the send activity, which uses the
                // default color set.
                return ColorSetProvider.Green;
            }
        }

        /// <summary>
        /// Gets the trapezium of the activity.
        /// </summary>
        /// <param name="borders">The borders of the activity.</param>
        /// <returns>A gotten path, for a trapezium</returns>
        protected override GraphicsPath GetBodyPath(Rectangle borders)
        {
            return ShapeProvider.Trapezium(borders);
        }

        /// <summary>
        /// Gets or sets the image of the activity.
        /// </summary>
        /// <value>The image.</value>
        public override Image Image
        {
            get
            {
                // Shape matches SendMessageActivityDesigner; only the icon and color differ.
                return ImagePool.Mail;
            }
            protected set
            {
                base.Image = value;
            }
        }
    }
}
