namespace Fensanix.Foundation.Wwf.Activities
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Workflow.ComponentModel.Design;
    using Fensanix.Foundation.Drawing;
    using Fensanix.Foundation.Drawing.Resources;

    /// <summary>
    /// A designer for the note, to add comments to a flowchartactivity.
    /// </summary>
    public class NoteActivityDesigner : BaseActivityDesigner
    {
        /// <summary>
        /// Gets the shape of the activity: A simple rectangle.
        /// </summary>
        /// <param name="borders">The borders of the activity.</param>
        /// <returns>A rectangle.</returns>
        protected override GraphicsPath GetBodyPath(Rectangle borders)
        {
            return ShapeProvider.Rectangle(borders);
        }

        /// <summary>
        /// Gets the color set of the note. Yellow symbolises a message.
        /// </summary>
        protected override ColorSet ColorSet
        {
            get
            {
                return ColorSetProvider.Yellow;
            }
        }

        /// <summary>
        /// Gets or sets the image of the activity.
        /// </summary>
        /// <value>The image.</value>
        public override Image Image
        {
            get
            {
                return ImagePool.Message;
            }
            protected set
            {
                base.Image = value;
            }
        }

        /// <summary>
        /// Gets or sets the text to display on the activity designer.
        /// </summary>
        /// <returns>The text to display on the activity designer.</returns>
        public override string Text
        {
            get
            {
                NoteActivity activity = this.Activity as NoteActivity;

                if (activity == null)
                {
                    return base.Text;
                }

                // A null message shows as empty text instead of falling back to the activity name.
                if (activity.Message != null)
                {
                    return activity.Message;
                }

                return string.Empty;
            }
            protected set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Gets the minimum size of the activity designer display area in the form of a Size object (width and height).
        /// </summary>
        /// <value>A Size object specifying the width and height of the minimum size for the activity designer display area.</value>
        public override Size MinimumSize
        {
            get
            {
                // note requires much more space than the others. Therefore the minimum size is changed.
                return new Size(150, 75);
            }
        }
    }
}
