/*
 * Draws a case activity as an orange circle with a centred caption. It reuses the base paint
 * sequence and overrides only the colour set, the body shape, the image and the image position.
 * Its Image getter always returns null, so the base DrawImage step draws nothing.
 */
#region Using
using System.Drawing;
using System.Workflow.ComponentModel.Design;
using System.Drawing.Drawing2D;

using Fensanix.Foundation.Drawing.Resources;
using Fensanix.Foundation.Drawing;
using System.ComponentModel.Design;
#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// The designer for a CaseActivity
    /// </summary>
    public class CaseActivityDesigner : BaseActivityDesigner
    {
        #region Constants

        /// <summary>
        /// These constants hide the base designer's constants of the same name. Only the horizontal
        /// offset differs: 15 here against 3 in the base.
        /// </summary>
        private static class Defaults
        {
            public const int IMAGE_AREA_WIDTH = 16;
            public const int IMAGE_AREA_HEIGHT = 16;

            public const int IMAGE_OFFSET_X = 15;
            public const int IMAGE_OFFSET_Y = 3;
        }

        #endregion

        #region Drawing Methods

        /// <summary>
        /// Switching the colour set here changes both the fill gradient and the border gradient
        /// drawn by the base DrawBody.
        /// </summary>
        protected override ColorSet ColorSet
        {
            get 
            {
                return ColorSetProvider.Orange;
            }
        }

        /// <summary>
        /// The CaseActivity has no image
        /// </summary>
        public override Image Image
        {
            // Returns null whatever was assigned through the setter, so the base DrawImage skips
            // the icon.
            get
            {
                return null;
            }
            protected set
            {
                base.Image = value;
            }
        }

        /// <summary>
        /// Redefines the location of the image (to fit within the circle)
        /// </summary>
        protected override Rectangle ImageRectangle
        {
            // Places a 16x16 box at Location plus (15, 3).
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
        /// The body outline is a circle built from Borders, and the base DrawBody fills and strokes
        /// it.
        /// </summary>
        protected override GraphicsPath GetBodyPath(Rectangle borders)
        {
            return ShapeProvider.Circle(borders);
        }
        #endregion
    }
}
