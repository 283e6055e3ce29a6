/*
 * Pans the current 2D camera while a key or button bound to the View.Scroll command is held, and
 * lists every camera near the bottom of a drawer with the target camera highlighted. Each Create
 * call on the factory builds one CameraTranslateContext and exposes its event handler and a
 * NodeOfCameraList as two addon elements. A press records the mouse position and the camera's view
 * offset, each later move recomputes the offset from those stored values, and release ends the
 * drag.
 */
using System.Windows.Forms;
using BRADANIX.Core;
using System.Drawing;

namespace BRADANIX.ApplicationMain.Addons.Standard
{
    class CameraTranslateContext
    {
        #region メソッド宣言

        public CyrozoControlEventHandler ControlEventHandler = new CyrozoControlEventHandler();

        /// <summary>
        /// True only between a press and a release of the View.Scroll binding; while false, mouse
        /// moves do nothing.
        /// </summary>
        bool _translateEnable;
        float _downScrollX;
        float _downScrollY;
        /// <summary>
        /// _x0/_y0 hold the mouse position at press, and _x1/_y1 the last position handled, so a
        /// move to the same point is skipped.
        /// </summary>
        int _x0;
        int _y0;
        int _x1;
        int _y1;
        /// <summary>
        /// The cyrozoContext argument is not stored; each handler receives the context again when
        /// it is called.
        /// </summary>
        public CameraTranslateContext(CyrozoContext cyrozoContext)
        {
            _translateEnable = false;

            ControlEventHandler._onMouseMove += OnMouseMove;
            // The press and release handlers take the key events, which carry the mouse buttons
            // as Keys values too, so the middle button bound to "View.Scroll" pans.
            ControlEventHandler._onKeyDown += OnMouseDown;
            ControlEventHandler._onKeyUp += OnMouseUp;
        }
        void OnMouseMove(
            CyrozoContext cyrozoContext)
        {
            if (!_translateEnable)
            {
                return;
            }

            int x = cyrozoContext.documentContext.MousePosition.X;
            int y = cyrozoContext.documentContext.MousePosition.Y;

            if (x != _x1 || y != _y1)
            {
                bool flagOfRefresh = false;
                if (_translateEnable)
                {
                    _x1 = x;
                    _y1 = y;

                    // The pixel drag divided by ViewScale gives document units, and the sign makes
                    // the content follow the cursor. Example: scale 2, mouse 100 px right of the
                    // press point and ViewX 50 at press give ViewX = -100 / 2 + 50 = 0.
                    cyrozoContext.CurrentCamera2D.ViewX = -(_x1 - _x0) / cyrozoContext.CurrentCamera2D.ViewScale + _downScrollX;
                    cyrozoContext.CurrentCamera2D.ViewY = -(_y1 - _y0) / cyrozoContext.CurrentCamera2D.ViewScale + _downScrollY;

                    flagOfRefresh = true;
                }
                if (flagOfRefresh)
                {
                    cyrozoContext.screenContext.Refresh();
                }
            }
        }
        void OnMouseDown(
            CyrozoContext cyrozoContext,
            Keys keycode)
        {
            // Lookup passes Keys.None with the pressed code; a code with no binding, or bound to
            // any other command, is ignored.
            KeyBind keyBind = KeyBindManager.Instance.FindBind(Keys.None, keycode);

            if (keyBind == null)
            {
                return;
            }
            if (keyBind.command == "View.Scroll")
            {
                _translateEnable = true;
                // The anchor and the last position both start at the press point, so each move
                // measures its drag from here.
                _x0 = _x1 = cyrozoContext.documentContext.MousePosition.X;
                _y0 = _y1 = cyrozoContext.documentContext.MousePosition.Y;

                _downScrollX = cyrozoContext.CurrentCamera2D.ViewX;
                _downScrollY = cyrozoContext.CurrentCamera2D.ViewY;
            }
        }

        void OnMouseUp(
            CyrozoContext cyrozoContext,
            Keys keycode)
        {
            // Only the code bound to View.Scroll ends the drag; releasing any other key leaves
            // panning on.
            KeyBind keyBind = KeyBindManager.Instance.FindBind(Keys.None, keycode);

            if (keyBind == null)
            {
                return;
            }

            if (keyBind.command == "View.Scroll")
            {
                _translateEnable = false;
            }
        }
        #endregion
    }

    class NodeOfCameraList : Drawer
    {
        CameraTranslateContext hostcontrol;

        public NodeOfCameraList()
        {
        }

        public NodeOfCameraList(CameraTranslateContext host)
        {
            this.hostcontrol = host;
        }


        public override void Draw(DrawerContext drawerContext)
        {
            Graphics g = drawerContext.graphics;

            // New Font and brushes are created on every draw and disposed at its end.
            Font font = new Font("IMPACT", 20);
            Brush brushOfCurrent = new SolidBrush(Color.FromArgb(255, 255, 255, 255));
            Brush brush = new SolidBrush(Color.FromArgb(64, 64, 64, 64));
            Brush brushOfKey = new SolidBrush(Color.FromArgb(220, 160, 128, 96));

            float height = 32;
            float width = 60;

            // Rows are 32 px tall and stacked so the list ends 128 px above the drawer's bottom.
            // Example: Height 800 and 3 cameras give y = 800 - 96 - 128 = 576, with rows at 576,
            // 608 and 640.
            float y = drawerContext.Height - height * CameraManager.Instance._cameraList.Count - 128;
            float weight = 32;

            int index = 0;
            foreach (Camera2D camera in CameraManager.Instance._cameraList)
            {
                // Each listed camera needs an Element bound, since its name is read from it.
                string cameraName = camera.Element.Name;
                // The current item is the manager's TargetCamera2D compared by reference, so only
                // that exact instance is marked.
                if (camera == CameraManager.Instance.TargetCamera2D)
                {
                    // The highlight bar with round ends lies behind the row of the current item.
                    g.FillRectangle(brushOfKey, weight / 2, y + height * index, drawerContext.Width - weight / 2, weight);
                    // Circles of diameter 32 at x 0 and Width - 32 cap both ends of the rectangle,
                    // which starts 16 px in.
                    g.FillEllipse(brushOfKey, 0, y + height * index, weight, weight);
                    g.FillEllipse(brushOfKey, drawerContext.Width - weight, y + height * index, weight, weight);
                    g.DrawString(cameraName, font, brushOfCurrent, width, y + height * index);
                }
                else
                {
                    g.DrawString(cameraName, font, brush, width, y + height * index);
                }
                index++;
            }

            font.Dispose();
            brushOfCurrent.Dispose();
            brush.Dispose();
            brushOfKey.Dispose();
        }
    }

    public class CameraTranslateAddonFactory : AddonFactory
    {

        public CameraTranslateAddonFactory()
            : base()
        {
            Name = "CameraTranslate";
        }

        public override Addon Create(CyrozoContext cyrozoContext)
        {
            // Each call builds a fresh context, so the handler and the drawer of one addon share
            // drag state only with each other.
            CameraTranslateContext cameraTranslateContext = new CameraTranslateContext(cyrozoContext);

            Addon addon = new Addon()
            {
                Elements = {
                    new AddonElement(
                        "ControlEventHandler",
                        AddonElement.TypeIdCode.ControlEventHandler,
                        cameraTranslateContext.ControlEventHandler
                    ),
                    new AddonElement(
                        "CameraList",
                        AddonElement.TypeIdCode.Drawer,
                        new NodeOfCameraList(cameraTranslateContext)
                    )
                }
            };

            return addon;
        }
    }
}
