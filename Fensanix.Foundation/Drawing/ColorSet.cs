using System.Drawing;

namespace Fensanix.Foundation.Drawing
{
    /// <summary>
    /// The fill and border colours of a shape, each as a light and a dark tone for gradients.
    /// </summary>
    public class ColorSet
    {
        public ColorSet(Color fillColorLight, Color fillColorDark, Color borderColorLight, Color borderColorDark)
        {
            FillColorLight = fillColorLight;
            FillColorDark = fillColorDark;
            BorderColorLight = borderColorLight;
            BorderColorDark = borderColorDark;
        }

        public Color FillColorLight { get; private set; }

        public Color FillColorDark { get; private set; }

        public Color BorderColorLight { get; private set; }

        public Color BorderColorDark { get; private set; }
    }
}
