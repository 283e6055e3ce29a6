/*
 * Zooms the 2D camera with the key bound to "View.Zoom". Pressing that key stores the mouse
 * position and current scale and recentres the camera there. Moving the mouse while the key is
 * held sets the scale from the horizontal distance, and releasing the key ends the drag. A click
 * at the press point animates a toggle between scales 1 and 5. Drag zoom needs a key press before
 * movement, because the handlers share the anchor, start scale and mode fields.
 */
using System.Windows.Forms;
using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard
{
    class CameraZoomAddonContext
    {
        /// <summary>
        /// Picks the target of the next click zoom. At 0 the click goes to scale 1 and sets it to
        /// 1; at 1 the click goes to scale 5 and sets it back to 0.
        /// </summary>
        int _mode;
        bool _scaleEnable;
        /// <summary>
        /// Scale at the moment of the key press, used as the base that drag offsets are added to.
        /// </summary>
        float _downscale;
        /// <summary>
        /// Anchor position from the key press. Clicks also compare against it to detect that the
        /// mouse has not moved.
        /// </summary>
        int _x0, _y0;
        /// <summary>
        /// Last handled mouse position. Move events at this same position are skipped.
        /// </summary>
        int _x1, _y1;

        public CyrozoControlEventHandler ControlEventHandler = new CyrozoControlEventHandler();

        internal CameraZoomAddonContext(CyrozoContext cyrozoContext)
        {
            _scaleEnable = false;
            _mode = 0;
            // Key down and key up events are routed to the handlers named OnMouseDown and
            // OnMouseUp.
            ControlEventHandler._onMouseMove += OnMouseMove;
            ControlEventHandler._onClick += OnMouseClick;
            ControlEventHandler._onKeyDown += OnMouseDown;
            ControlEventHandler._onKeyUp += OnMouseUp;
        }

        void OnMouseMove(CyrozoContext cyrozoContext)
        {
            if (!_scaleEnable)
                return;
            int x = cyrozoContext.documentContext.MousePosition.X;
            int y = cyrozoContext.documentContext.MousePosition.Y;
            if (x != _x1 || y != _y1)
            {
                bool scaled = false;
                if (_scaleEnable)
                {
                    _x1 = x;
                    _y1 = y;
                    // Only horizontal movement counts. For example, a press at x=100 with scale 2
                    // followed by a move to x=150 gives 2 + 0.5 = 2.5, and a move to x=0 gives
                    // 1.0. The result is then clamped to the configured range.
                    float newscale = (_x1 - _x0) * 0.01f + _downscale;
                    if (newscale < cyrozoContext.CurrentConfiguration.ScaleMin())
                        newscale = cyrozoContext.CurrentConfiguration.ScaleMin();
                    if (newscale > cyrozoContext.CurrentConfiguration.ScaleMax())
                        newscale = cyrozoContext.CurrentConfiguration.ScaleMax();
                    cyrozoContext.CurrentCamera2D.ViewScale = newscale;
                    scaled = true;
                }
                if (scaled)
                {
                    cyrozoContext.screenContext.Refresh();
                }
            }
        }

        void OnMouseDown(CyrozoContext cyrozoContext, Keys keycode)
        {
            KeyBind keyBind = KeyBindManager.Instance.FindBind(Keys.None, keycode);
            // Keys without a bind are ignored.
            if (keyBind == null)
                return;
            if (keyBind.command == "View.Zoom")
            {
                _scaleEnable = true;
                // Setting the last position equal to the anchor means the next move rescales only
                // after the mouse actually moves.
                int x = _x0 = _x1 = cyrozoContext.documentContext.MousePosition.X;
                int y = _y0 = _y1 = cyrozoContext.documentContext.MousePosition.Y;
                _downscale =  cyrozoContext.CurrentCamera2D.ViewScale;
                cyrozoContext.cameraController.ChangeCenter(x, y);
                cyrozoContext.screenContext.Refresh();
            }
        }

        void OnMouseUp(CyrozoContext cyrozoContext, Keys keycode)
        {
            KeyBind keyBind = KeyBindManager.Instance.FindBind(Keys.None, keycode);
            if (keyBind == null)
                return;
            if (keyBind.command == "View.Zoom")
            {
                _scaleEnable = false;
            }
        }

        void OnMouseClick(CyrozoContext cyrozoContext, Keys keycode)
        {
            KeyBind keyBind = KeyBindManager.Instance.FindBind(Keys.None, keycode);
            if (keyBind == null)
                return;
            if (keyBind.command == "View.Zoom")
            {
                // The toggle only fires when the mouse is still at the anchor, so a click at any
                // other point does nothing.
                if (cyrozoContext.documentContext.MousePosition.X == _x0 && cyrozoContext.documentContext.MousePosition.Y == _y0)
                {
                    // The duplicate, with only ViewScale changed, is the target that the camera
                    // animates toward over 0.3.
                    Camera2D toCamera = cyrozoContext.CurrentCamera2D.Duplicate();
                    if (_mode == 0)
                    {
                        _mode = 1;
                        toCamera.ViewScale = 1.0f;
                    }
                    else
                    {
                        _mode = 0;
                        toCamera.ViewScale = 5f;
                    }
                    int x = cyrozoContext.documentContext.MousePosition.X;
                    int y = cyrozoContext.documentContext.MousePosition.Y;
                    cyrozoContext.cameraController.ChangeCenter(x, y);
                    cyrozoContext.cameraController.ExecAnimation(0.3f, toCamera);
                }
            }
        }
    }

    public class CameraZoomAddonFactory : AddonFactory
    {
        public CameraZoomAddonFactory()
        {
            Name = "CameraZoom";
        }
        public override Addon Create(CyrozoContext cyrozoContext)
        {
            // Every Create call builds a new context, so each addon keeps its own zoom state.
            CameraZoomAddonContext context = new CameraZoomAddonContext(cyrozoContext);
            Addon result = new Addon
            {
                Elements =
                {
                    new AddonElement("ControlEventHandler", AddonElement.TypeIdCode.ControlEventHandler,  context.ControlEventHandler)
                }
            };
            return result;
        }
    }
}
