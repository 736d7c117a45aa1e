using System.Drawing;
using System.Drawing.Drawing2D;

namespace Fensanix.Foundation.Drawing
{
    /// <summary>
    /// Brushes for filling shapes; the caller disposes them.
    /// </summary>
    public static class BrushProvider
    {
        /// <summary>
        /// Runs from the light colour at the top of the rectangle to the dark one at its bottom.
        /// </summary>
        public static Brush GradientBrush(Color light, Color dark, Rectangle bounds)
        {
            return new LinearGradientBrush(PenProvider.NotEmpty(bounds), light, dark, LinearGradientMode.Vertical);
        }
    }
}
