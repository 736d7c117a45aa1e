/*
 * Draws the start activity exactly like a terminator, with a gray rounded body and the same image
 * placement, but adds a fixed green play image.
 */
#region Using

using System.Drawing;

using Fensanix.Foundation.Drawing.Resources;

#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// Start activity designer is based on terminator
    /// </summary>
    public class StartActivityDesigner : TerminatorActivityDesigner
    {
        #region Accessors

        /// <summary>
        /// Always returns the pooled green play image, so a value passed through the setter does
        /// not change what is drawn.
        /// </summary>
        public override Image Image
        {
            get
            {
                return ImagePool.MediaPlayGreen;
            }
            protected set
            {
                base.Image = value;
            }
        }
        #endregion
    }
}
