namespace Fensanix.Foundation.Wwf.Activities
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Workflow.ComponentModel.Design;
    using Fensanix.Foundation.Drawing;
    using Fensanix.Foundation.Drawing.Resources;

    /// <summary>
    /// Send Message activity designer: The SendMessageActivity is represented with a Trapezium, and a forwarding symbol.
    /// Combined with the WaitForMessage activity, this flows to the right.
    /// </summary>
    public class SendMessageActivityDesigner : BaseActivityDesigner
    {
        /// <summary>
        /// Gets the trapezium of the activity.
        /// </summary>
        /// <param name="borders">The borders of the activity.</param>
        /// <returns>A gotten path, for a trapezium</returns>
        protected override GraphicsPath GetBodyPath(Rectangle borders)
        {
            // Shares the trapezium shape with WaitForMessage so send and receive look alike; the
            // image tells them apart.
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
                return ImagePool.MailForward;
            }
            protected set
            {
                base.Image = value;
            }
        }
    }
}
