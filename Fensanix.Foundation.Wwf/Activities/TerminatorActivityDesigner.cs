/*
 * Draws a terminator activity as a gray rounded rectangle whose corner value is half its height.
 * The image is placed 12 pixels in from the top-left. Everything else comes from the base paint
 * sequence. StartActivityDesigner inherits this look.
 */
#region Using

using System.Drawing;
using System.Drawing.Drawing2D;

using Fensanix.Foundation.Drawing;
using Fensanix.Foundation.Drawing.Resources;

#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// The designer for a TerminatorActivity
    /// </summary>
    public class TerminatorActivityDesigner : BaseActivityDesigner
    {
        #region Constants

        /// <summary>
        /// The image offsets are larger than the base designer's 3 pixels, which keeps the icon
        /// inside the rounded end of the body.
        /// </summary>
        private static class Defaults
        {
            public const int IMAGE_OFFSET_X = 12;
            public const int IMAGE_OFFSET_Y = 12;

            public const int IMAGE_WIDTH = 16;
            public const int IMAGE_HEIGHT = 16;

        }

        #endregion

        #region Draw methods

        /// <summary>
        /// Passes half the height as the corner value. For a 40-pixel-high body, that value is 20.
        /// </summary>
        protected override GraphicsPath GetBodyPath(Rectangle borders)
        {
            return ShapeProvider.RoundedRect(borders, borders.Height / 2); 
        }

        protected override ColorSet ColorSet
        {
            get
            {
                return ColorSetProvider.Gray;
            }
        }

        /// <summary>
        /// Recalculates the ImageRectangle for a 12 pixel offset (fits better in the round body)
        /// </summary>
        protected override Rectangle ImageRectangle
        {
            // Reads Borders once and reuses it. With Borders at (10, 20), the image box is (22,
            // 32, 16, 16).
            get
            {
                Rectangle borders = Borders;
                return new Rectangle(borders.Left + Defaults.IMAGE_OFFSET_X, borders.Top + Defaults.IMAGE_OFFSET_Y, Defaults.IMAGE_WIDTH, Defaults.IMAGE_HEIGHT);
            }
        }
        #endregion
    }
}
