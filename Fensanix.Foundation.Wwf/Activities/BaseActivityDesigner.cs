/*
 * Paints a workflow activity on the design canvas. OnPaint runs four steps in order: it sets
 * smoothing and text styles, fills and outlines the body, draws the image, then draws the centred
 * caption. Every shape is measured from Borders, which is rebuilt from Location and Size on each
 * call. Subclasses change the look by overriding a small set of hooks: GetBodyPath for the
 * outline, ColorSet for the colours, and ImageRectangle and TextRectangle for placement. The body
 * is drawn first, so the image and text always appear on top of it.
 */
#region Using

using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Workflow.ComponentModel.Design;

using Fensanix.Foundation.Drawing;
using Fensanix.Foundation.Drawing.Resources;

#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// The base activity designer provides simple drawing functionality and is intended to be used by all custom activities.
	/// </summary>
	public class BaseActivityDesigner : ActivityDesigner
	{
        #region Constants

        /// <summary>
        /// Fixed layout values shared by ImageRectangle and TextRectangle. The caption area starts
        /// after IMAGE_OFFSET_X plus IMAGE_AREA_WIDTH, which is 3 + 16 = 19 pixels from the left
        /// edge.
        /// </summary>
        private static class Defaults
        {
            public const int IMAGE_AREA_WIDTH = 16;
            public const int IMAGE_AREA_HEIGHT = 16;

            public const int IMAGE_OFFSET_X = 3;
            public const int IMAGE_OFFSET_Y = 3;

            public const float BORDER_WIDTH = 2F;

            public static readonly Color COLOR_BODY_TEXT = Color.Black;
            public static readonly Font FONT_BODY_TEXT = new Font("Verdana", 8F);
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Builds a new rectangle from the designer's current Location and Size on each read. The
        /// gradients, the body path and the text area all follow this rectangle, so they track
        /// moves and resizes.
        /// </summary>
        protected Rectangle Borders
        {
            get 
            {
                return new Rectangle(
                    Location.X,
                    Location.Y,
                    Size.Width,
                    Size.Height
                    );
            }
        }

        #endregion

        #region Public methods overridden

        /// <summary>
        /// The body must be painted before the image and text, because the filled path would
        /// otherwise cover them.
        /// </summary>
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
		{
            // Validate method parameters
            Validate.IsNotNull(e, "e");

            // Set drawing style
            SetDrawingStyles(e.Graphics);

			// Draw the body
			DrawBody(e.Graphics);

			// Draw the image
			DrawImage(e.Graphics);

			// Draw the body text
			DrawText(e.Graphics);
		}

        #endregion

        #region Drawing methods

        /// <summary>
        /// A fixed 16x16 box, inset 3 pixels right and down from Location, that does not grow with
        /// the designer's size.
        /// </summary>
        protected override Rectangle ImageRectangle
		{
			get
			{
				return new Rectangle(
					Location.X + Defaults.IMAGE_OFFSET_X,
					Location.Y + Defaults.IMAGE_OFFSET_Y,
					Defaults.IMAGE_AREA_WIDTH,
					Defaults.IMAGE_AREA_HEIGHT
					);
			}
		}

		/// <summary>
		/// Takes the full height and the width left of the image column. For example, Borders at
		/// (10, 20) with size 100x40 gives (29, 20, 81, 40).
		/// </summary>
		protected override Rectangle TextRectangle
		{
			get
			{
				return new Rectangle(
					Borders.X + Defaults.IMAGE_OFFSET_X + Defaults.IMAGE_AREA_WIDTH,
					Borders.Y,
					Borders.Width - (Defaults.IMAGE_OFFSET_X + Defaults.IMAGE_AREA_WIDTH),
					Borders.Height
					);
			}
		}

        /// <summary>
        /// DrawBody disposes the returned path after use, so an override must return a new path
        /// that it does not keep.
        /// </summary>
        protected virtual GraphicsPath GetBodyPath(Rectangle borders)
        {
            return ShapeProvider.Rectangle(borders);
        }

        #region ColorSetProvider - dummy ColorSet (Blue) to be overriden

        /// <summary>
        /// Used to provide dummy colorSet that should be overriden
        /// </summary>
        protected virtual ColorSet ColorSet
        {
            // The four colour accessors below read through this property on every call, so
            // overriding it alone recolours both the fill and the border.
            get
            { 
                return ColorSetProvider.Blue;
            }
        }

        protected Color FillColorDark
        {
            get
            {
                return ColorSet.FillColorDark;
            }
        }

        protected Color FillColorLight
        {
            get
            {
                return ColorSet.FillColorLight;
            }
        }

        protected Color BorderColorDark
        {
            get
            {
                return ColorSet.BorderColorDark;
            }
        }

        protected Color BorderColorLight
        {
            get
            {
                return ColorSet.BorderColorLight;
            }
        }

        #endregion

        /// <summary>
        /// The fill runs from the light to the dark colour across Borders, and the 2-pixel border
        /// runs from dark to light. The fill is applied before the outline so it does not paint
        /// over the border.
        /// </summary>
        protected virtual void DrawBody(Graphics graphics)
		{
            // Validate method parameters
            Validate.IsNotNull(graphics, "graphics");

            // Create brushes
            using(Brush fillBrush = BrushProvider.GradientBrush(FillColorLight, FillColorDark, Borders))
			using(Pen borderPen = PenProvider.GradientPen(BorderColorDark, BorderColorLight, Defaults.BORDER_WIDTH, Borders))
            {
                // Create graphics path
                using (GraphicsPath bodyPath = GetBodyPath(Borders))
                {
                    // Draw body
                    graphics.FillPath(fillBrush, bodyPath);
                    graphics.DrawPath(borderPen, bodyPath);
                }
            }
		}

		/// <summary>
		/// The caption is centred both ways inside TextRectangle and is cut off with an ellipsis
		/// when it does not fit.
		/// </summary>
		protected virtual void DrawText(Graphics graphics)
		{
		    // Validate method parameters
            Validate.IsNotNull(graphics, "graphics");

			// Create drawing layout
			RectangleF layout = new RectangleF(TextRectangle.X, TextRectangle.Y, TextRectangle.Width, TextRectangle.Height);

			// Create string format
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			format.Trimming = StringTrimming.EllipsisCharacter;

			// Draw text
			using(Brush textBrush = new SolidBrush(Defaults.COLOR_BODY_TEXT))
				graphics.DrawString(Text, Defaults.FONT_BODY_TEXT, textBrush, layout, format);

			// Dispose objects
			format.Dispose();
		}

		/// <summary>
		/// Draws nothing when Image is null, which is how designers such as CaseActivityDesigner
		/// leave out the icon.
		/// </summary>
		protected virtual void DrawImage(Graphics graphics)
		{
		    // Validate method parameters
            Validate.IsNotNull(graphics, "graphics");

			// Draw image
			if(Image != null)
                graphics.DrawImage(Image, ImageRectangle);
		}

        /// <summary>
        /// The settings stay on the passed Graphics for the rest of the paint, so every later
        /// drawing step is anti-aliased.
        /// </summary>
        protected static void SetDrawingStyles(Graphics graphics)
        {
            // Validate method parameters
            Validate.IsNotNull(graphics, "graphics");

            // Set drawing styles
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
        }

        #endregion

        #region Inherited methods

        /// <summary>
        /// Returning true lets the user resize the activity in the designer, and Borders and the
        /// rectangles derived from it follow the new Size.
        /// </summary>
        protected override bool EnableVisualResizing
        {
            get
            {
                return true;
            }
        }

        #endregion
    }
}
