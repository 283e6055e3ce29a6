/*
 * Holds the screen size and the control Refresh repaints; activeControl must be set before
 * Refresh.
 */
using System.Windows.Forms;

namespace BRADANIX.Core
{
    public class ScreenContext
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public Control activeControl;

        public void Refresh()
        {
            activeControl.Refresh();
        }
    }
}
