/*
 * Builds five fixed colour sets once, when the type is initialised, and returns the same instances
 * on every call; each is made from four RGB values in the order fill light, fill dark, border
 * light, border dark.
 */
using System.Drawing;

namespace Fensanix.Foundation.Drawing
{
    /// <summary>
    /// The colour sets the designers paint with.
    /// </summary>
    public static class ColorSetProvider
    {
        private static readonly ColorSet s_blue = Create(0xEEF4FF, 0xA8C4EE, 0x7FA6E0, 0x1F4E96);
        private static readonly ColorSet s_orange = Create(0xFFF1E0, 0xF7BE7A, 0xF0A050, 0xA85A10);
        private static readonly ColorSet s_yellow = Create(0xFFFDE6, 0xF5E58A, 0xE0C850, 0x8F7A10);
        private static readonly ColorSet s_gray = Create(0xF6F6F6, 0xC8C8C8, 0xA0A0A0, 0x505050);
        private static readonly ColorSet s_green = Create(0xEEFBEA, 0xA6DC96, 0x7CC266, 0x2E7420);

        public static ColorSet Blue { get { return s_blue; } }

        public static ColorSet Orange { get { return s_orange; } }

        public static ColorSet Yellow { get { return s_yellow; } }

        public static ColorSet Gray { get { return s_gray; } }

        public static ColorSet Green { get { return s_green; } }

        private static ColorSet Create(int fillLight, int fillDark, int borderLight, int borderDark)
        {
            return new ColorSet(FromRgb(fillLight), FromRgb(fillDark), FromRgb(borderLight), FromRgb(borderDark));
        }

        private static Color FromRgb(int rgb)
        {
            // Color.FromArgb(int) reads the top byte as alpha, which these six-digit values leave
            // at zero; the outer call sets alpha to 255 so the colours are opaque, not invisible.
            return Color.FromArgb(255, Color.FromArgb(rgb));
        }
    }
}
