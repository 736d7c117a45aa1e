using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Workflow.ComponentModel.Design;

using Fensanix.Foundation.Drawing;

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// Designer for branching steps, drawn in the orange colour set with a diamond body.
    /// </summary>
    public class SwitchActivityDesigner : BaseActivityDesigner
    {

        protected override ColorSet ColorSet
        {
            get
            {
                // ColorSetProvider.Orange gives this designer its orange colour set.
                return ColorSetProvider.Orange;
            }
        }

        /// <summary>
        /// Get the path for the body of the icon - called automatically on begin redraw
        /// </summary>
        /// <param name="borders"></param>
        /// <returns></returns>
        protected override GraphicsPath GetBodyPath(Rectangle borders)
        {
            // The diamond fills the borders rectangle passed in, so the shape scales with the
            // designer's bounds.
            return ShapeProvider.Diamond(borders);
        }

        /// <summary>
        /// The getter always returns null, so any image assigned through the setter is stored on
        /// the base but never shown by this designer.
        /// </summary>
        public override System.Drawing.Image Image
        {
            get
            {
                return null;
            }

            protected set
            {
                base.Image = value;
            }
        }

    }//eo SwitchActivityDesigner

}//eon Fensanix.Foundation.Wwf.Activities
