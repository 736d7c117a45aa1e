using System.Drawing;
using System.Drawing.Drawing2D;

namespace Fensanix.Foundation.Drawing
{
    /// <summary>
    /// Pens for drawing outlines; the caller disposes them.
    /// </summary>
    public static class PenProvider
    {
        /// <summary>
        /// A pen of the given width whose colour runs from the first colour at the top of the
        /// rectangle to the second at its bottom.
        /// </summary>
        public static Pen GradientPen(Color color1, Color color2, float width, Rectangle bounds)
        {
            using (LinearGradientBrush brush = new LinearGradientBrush(NotEmpty(bounds), color1, color2, LinearGradientMode.Vertical))
            {
                return new Pen(brush, width);
            }
        }

        /// <summary>
        /// A gradient needs a rectangle of at least one pixel each way.
        /// </summary>
        internal static Rectangle NotEmpty(Rectangle bounds)
        {
            return new Rectangle(bounds.X, bounds.Y, System.Math.Max(1, bounds.Width), System.Math.Max(1, bounds.Height));
        }
    }
}
