/*
 * Fans each control event out to every registered CyrozoControlEventHandler. The constructor sets
 * each of the observer's own delegates to a loop over Handlers that calls the matching delegate of
 * each handler in list order. Handlers whose slot for that event is null are skipped, so a handler
 * can subscribe to just the events it needs. AddonManager.Create appends to Handlers when an addon
 * brings a control event handler.
 */
namespace BRADANIX.Core
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    using System.Drawing.Drawing2D;

    using BRADANIX.Library;
    using BRADANIX.Properties;

    public class ControlEventObserver
    {
        internal CyrozoControlEventHandler.ControlHandler _onMouseMove;
        internal CyrozoControlEventHandler.ControlKeyHandler _onKeyDown;
        internal CyrozoControlEventHandler.ControlKeyHandler _onKeyUp;
        internal CyrozoControlEventHandler.ControlKeyHandler _onClick;
        internal CyrozoControlEventHandler.ControlHandler _onMouseDown;
        internal CyrozoControlEventHandler.ControlHandler _onMouseUp;
        internal CyrozoControlEventHandler.ControlHandler _onDoubleClick;

        /// <summary>
        /// Enumerated on every event, so it must not be changed from inside a handler during
        /// dispatch; List enumeration throws InvalidOperationException if it is.
        /// </summary>
        public IList<CyrozoControlEventHandler> Handlers = new List<CyrozoControlEventHandler>();

        public ControlEventObserver()
        {
            _onMouseMove =
                (cyrozoContext) =>
                {
                    foreach (CyrozoControlEventHandler controlHandler in Handlers)
                    {
                        // The handler's delegate is read at call time, so slots filled or changed
                        // after registration still take effect.
                        if(controlHandler._onMouseMove != null) controlHandler._onMouseMove(cyrozoContext);
                    }
                };
            _onKeyDown =
                (cyrozoContext, keycode) =>
                {
                    foreach (CyrozoControlEventHandler controlHandler in Handlers)
                    {
                        if (controlHandler._onKeyDown != null) controlHandler._onKeyDown(cyrozoContext, keycode);
                    }
                };
            _onKeyUp =
                (cyrozoContext, keycode) =>
                {
                    foreach (CyrozoControlEventHandler controlHandler in Handlers)
                    {
                        if (controlHandler._onKeyUp != null) controlHandler._onKeyUp(cyrozoContext, keycode);
                    }
                };
            _onClick =
                (cyrozoContext, keycode) =>
                {
                    foreach (CyrozoControlEventHandler controlHandler in Handlers)
                    {
                        if (controlHandler._onClick != null) controlHandler._onClick(cyrozoContext, keycode);
                    }
                };
            _onDoubleClick =
                (cyrozoContext) =>
                {
                    foreach (CyrozoControlEventHandler controlHandler in Handlers)
                    {
                        if (controlHandler._onDoubleClick != null) controlHandler._onDoubleClick(cyrozoContext);
                    }
                };
            _onMouseDown =
                (cyrozoContext) =>
                {
                    foreach (CyrozoControlEventHandler controlHandler in Handlers)
                    {
                        if (controlHandler._onMouseDown != null) controlHandler._onMouseDown(cyrozoContext);
                    }
                };
            _onMouseUp =
                (cyrozoContext) =>
                {
                    foreach (CyrozoControlEventHandler controlHandler in Handlers)
                    {
                        if (controlHandler._onMouseUp != null) controlHandler._onMouseUp(cyrozoContext);
                    }
                };
        }
    }
}
