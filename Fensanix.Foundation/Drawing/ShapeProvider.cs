using System.Drawing;
using System.Drawing.Drawing2D;

namespace Fensanix.Foundation.Drawing
{
    /// <summary>
    /// Outlines fitted to a bounding rectangle; the caller disposes the returned path.
    /// </summary>
    public static class ShapeProvider
    {
        public static GraphicsPath Rectangle(Rectangle bounds)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(bounds);
            return path;
        }

        /// <summary>
        /// Corners at the middle of each side.
        /// </summary>
        public static GraphicsPath Diamond(Rectangle bounds)
        {
            int midX = bounds.Left + bounds.Width / 2;
            int midY = bounds.Top + bounds.Height / 2;
            return Polygon(new Point(midX, bounds.Top), new Point(bounds.Right, midY),
                new Point(midX, bounds.Bottom), new Point(bounds.Left, midY));
        }

        /// <summary>
        /// The ellipse touching the four sides; a circle when the bounds are square.
        /// </summary>
        public static GraphicsPath Circle(Rectangle bounds)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(bounds);
            return path;
        }

        /// <summary>
        /// A rectangle whose corners are quarter circles of the given radius (at most half the
        /// shorter side).
        /// </summary>
        public static GraphicsPath RoundedRect(Rectangle bounds, int radius)
        {
            int diameter = System.Math.Min(2 * radius, System.Math.Min(bounds.Width, bounds.Height));
            if (diameter <= 0)
            {
                return Rectangle(bounds);
            }
            GraphicsPath path = new GraphicsPath();
            path.AddArc(bounds.Left, bounds.Top, diameter, diameter, 180, 90);
            path.AddArc(bounds.Right - diameter, bounds.Top, diameter, diameter, 270, 90);
            path.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0, 90);
            path.AddArc(bounds.Left, bounds.Bottom - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// A slanted four-sided shape leaning to the right: the top edge is shifted right by a
        /// quarter of the height.
        /// </summary>
        public static GraphicsPath Trapezium(Rectangle bounds)
        {
            int slant = bounds.Height / 4;
            return Polygon(new Point(bounds.Left + slant, bounds.Top), new Point(bounds.Right, bounds.Top),
                new Point(bounds.Right - slant, bounds.Bottom), new Point(bounds.Left, bounds.Bottom));
        }

        private static GraphicsPath Polygon(params Point[] points)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(points);
            return path;
        }
    }
}
