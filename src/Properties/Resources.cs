using System.Drawing;

namespace BRADANIX.Properties {
    /// <summary>
    /// The program's embedded resources.
    /// </summary>
    internal class Resources {
        private static Bitmap icons_;

        /// <summary>
        /// Gesture direction icons: a strip of four 32x32 cells, up, right, down and left, at x 0,
        /// 32, 64 and 96.
        /// </summary>
        internal static Bitmap icons {
            get {
                if (icons_ == null) {
                    icons_ = new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("BRADANIX.Properties.icons.png"));
                }
                return icons_;
            }
        }
    }
}
