/*
 * Draws a decision activity as a diamond, with a smaller caption and two coloured labels for the
 * true and false branches. OnPaint replaces the base sequence: it sets the styles, draws the body,
 * then the two edge labels, then the caption, and it draws no image. The labels are read from the
 * designed activity, so that activity must be a DecisionActivity. Each label is anchored near the
 * side of Borders named by its DesignerEdges value.
 */
#region Using

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Workflow.ComponentModel.Design;

using Fensanix.Foundation.Drawing;

#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// The designer for a DecisionActivity
    /// </summary>
    public class DecisionActivityDesigner : BaseActivityDesigner
    {
        #region Constants

        /// <summary>
        /// Offsets shared by TextRectangle and GetEdgeTextAnchor: 26 pixels inward horizontally and
        /// 8 pixels vertically. The edge labels use a smaller 6-point font.
        /// </summary>
        private static class Defaults
        {
            public const int TEXT_OFFSET_HEIGHT = 8;
            public const int TEXT_OFFSET_WIDTH = 26;

            public static readonly Color COLOR_EDGE_TEXT_TRUE = Color.DarkGreen;
            public static readonly Color COLOR_EDGE_TEXT_FALSE = Color.DarkRed;

            public static readonly Font FONT_EDGE_TEXT = new Font("Verdana", 6F);
        }

        #endregion

        #region Draw methods

        /// <summary>
        /// Keeps the diamond at least 150x50, which leaves room for the caption and both edge
        /// labels.
        /// </summary>
        public override Size MinimumSize
        {
            get
            {
                return new Size(150, 50);
            }
        }

        protected override GraphicsPath GetBodyPath(Rectangle borders)
        {
            return ShapeProvider.Diamond(borders); 
        }

        /// <summary>
        /// Redefines the size of the body text (smaller)
        /// </summary>
        protected override Rectangle TextRectangle
        {
            // Shrinks the caption area from the top-left corner. A 150x50 body gives a 124x42 area
            // whose centre is shifted up and left of the diamond's centre.
            get
            {
                return new Rectangle(Borders.Left,
                                     Borders.Top,
                                     Borders.Width - Defaults.TEXT_OFFSET_WIDTH,
                                     Borders.Height - Defaults.TEXT_OFFSET_HEIGHT);
            }
        }

        /// <summary>
        /// The labels are drawn after the body so that the fill does not cover them, and the
        /// caption is drawn last.
        /// </summary>
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            // Set drawing styles
            SetDrawingStyles(e.Graphics);

            // Draw body
            DrawBody(e.Graphics);

            // Get the decision activity
            DecisionActivity activity = Activity as DecisionActivity;

            // Validate method parameters
            Validate.IsNotNull(activity, "decisionActivity");

            // Draw edge texts
            DrawEdgeText(e.Graphics, activity.TrueEdge, activity.TrueText, Defaults.COLOR_EDGE_TEXT_TRUE);
            DrawEdgeText(e.Graphics, activity.FalseEdge, activity.FalseText, Defaults.COLOR_EDGE_TEXT_FALSE);

            // Draw body text
            DrawText(e.Graphics);
        }

        /// <summary>
        /// Centres the label on the anchor point, using the given colour and the edge-label font.
        /// </summary>
        private void DrawEdgeText(Graphics graphics, DesignerEdges edge, string text, Color color)
        {
            // Get the edge text anchor point
            PointF anchor = GetEdgeTextAnchor(edge);

            // Create formatting
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            format.Trimming = StringTrimming.EllipsisCharacter;

            // Draw edge text
            using (Brush brush = new SolidBrush(color))
            {
                graphics.DrawString(text, Defaults.FONT_EDGE_TEXT, brush, anchor, format);
            }

            // Dispose objects
            format.Dispose();
        }

        /// <summary>
        /// The flags are tested in the order Top, Right, Bottom, so a combined value such as
        /// Top|Right uses the Top anchor. With Borders (0, 0, 150, 50), the anchors are: Top (75,
        /// 8), Right (124, 25), Bottom (75, 42). Halving uses integer division.
        /// </summary>
        private PointF GetEdgeTextAnchor(DesignerEdges edge)
        {
            if ((edge & DesignerEdges.Top) == DesignerEdges.Top)
            {
                return new PointF(Borders.Left + (Borders.Width / 2), Borders.Top + Defaults.TEXT_OFFSET_HEIGHT);
            }
            else if ((edge & DesignerEdges.Right) == DesignerEdges.Right)
            {
                return new PointF(Borders.Right - Defaults.TEXT_OFFSET_WIDTH, Borders.Top + (Borders.Height / 2));
            }
            else if ((edge & DesignerEdges.Bottom) == DesignerEdges.Bottom)
            {
                return new PointF(Borders.Left + (Borders.Width / 2), Borders.Bottom - Defaults.TEXT_OFFSET_HEIGHT);
            }

            // Any edge without the Top, Right or Bottom flag, including Left, falls through to
            // this point. With Borders (0, 0, 150, 50) it is (26, 25).
            return new PointF(Borders.Left + Defaults.TEXT_OFFSET_WIDTH, Borders.Top + (Borders.Height / 2));
        }

        #endregion
    }
}
