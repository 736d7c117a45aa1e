using System.Drawing;

namespace Fensanix.Foundation.Drawing.Resources
{
    /// <summary>
    /// The 16x16 icons of the designers. The art is missing, so each is a blank (transparent)
    /// placeholder of the right size.
    /// </summary>
    public static class ImagePool
    {
        private static readonly Image s_message = Blank();
        private static readonly Image s_mail = Blank();
        private static readonly Image s_mailForward = Blank();
        private static readonly Image s_help2 = Blank();
        private static readonly Image s_mediaPlayGreen = Blank();
        private static readonly Image s_mediaStop = Blank();

        public static Image Message { get { return s_message; } }

        public static Image Mail { get { return s_mail; } }

        public static Image MailForward { get { return s_mailForward; } }

        public static Image Help2 { get { return s_help2; } }

        public static Image MediaPlayGreen { get { return s_mediaPlayGreen; } }

        public static Image MediaStop { get { return s_mediaStop; } }

        private static Image Blank()
        {
            return new Bitmap(16, 16);
        }
    }
}
