/*
 * Holds one optional delegate per control event for a single subscriber; ControlEventObserver
 * calls each non-null slot, passing the key code to the key and click handlers.
 */
namespace BRADANIX.Core
{
    using System.Windows.Forms;

    using System.Drawing.Drawing2D;

    using BRADANIX.Library;
    using BRADANIX.Properties;

    public class CyrozoControlEventHandler
    {
        internal ControlHandler _onMouseMove;
        internal ControlKeyHandler _onKeyDown;
        internal ControlKeyHandler _onKeyUp;
        internal ControlKeyHandler _onClick;
        internal ControlHandler _onMouseDown;
        internal ControlHandler _onMouseUp;
        internal ControlHandler _onDoubleClick;

        public delegate void ControlHandler(CyrozoContext cyrozoContext);
        public delegate void ControlKeyHandler(CyrozoContext cyrozoContext, Keys keycode);
    }
}
