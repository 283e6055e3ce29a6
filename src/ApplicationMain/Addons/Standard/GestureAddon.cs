/*
 * Implements mouse gestures. While a key bound to the View.Gesture command is held, mouse
 * positions are recorded and turned into a string of direction digits. Each redraw shows them as a
 * red trail with direction icons. On release, the string is matched through GestureBindManager to
 * a command, which is executed. GestureAddonContext owns the point buffer and handles the key and
 * move events. NodeOfGesture reads the same buffer on every redraw, and GestureAddonFactory
 * creates one context and exposes it as both a control event handler element and a drawer element.
 */
namespace BRADANIX.ApplicationMain.Addons.Standard
{
    using System.Windows.Forms;

    using BRADANIX.Core;
    using BRADANIX.Library;
    using BRADANIX.Properties;
    using System.Drawing;

    class GestureAddonContext
    {
        /// <summary>
        /// Holds up to 4096 recorded mouse positions; only the first bufferIndex entries belong to
        /// the current gesture, and NodeOfGesture overwrites the slots after them when drawing.
        /// </summary>
        internal Point[] buffer = new Point[4096];
        /// <summary>
        /// Count of recorded points and the next write slot; zero means no gesture is in progress,
        /// which OnMouseMove relies on to ignore movement.
        /// </summary>
        internal int bufferIndex;

        /// <summary>
        /// Resets only the count; old points stay in the array until later adds or the padding in
        /// NodeOfGesture.Draw overwrite them.
        /// </summary>
        internal void BufferClear()
        {
            bufferIndex = 0;
        }

        internal void BufferAdd(Point point)
        {
            // Once 4096 points are stored, further points are silently dropped, so a very long
            // gesture is analysed from its first 4096 samples.
            if (bufferIndex >= buffer.Length) return;
            buffer[bufferIndex] = point;
            bufferIndex++;
        }

        /// <summary>
        /// Sums the movement since the last emitted direction and emits a digit when it passes 16
        /// pixels. For points (0,0),(0,10),(0,20),(20,20), movedY reaches 20 at the third point and
        /// gives "3". The sums then reset, and movedX reaches 20 at the fourth point, giving "32".
        /// </summary>
        internal string AnalyzeCommand()
        {
            string gesture = "";
            int gestureThreshold = 16;
            int movedX = 0;
            int movedY = 0;
            int last = 0;
            // Starts at 1, so the step from the first point to the second is counted too.
            for (int index = 1; index < bufferIndex; index++)
            {
                movedX += buffer[index].X - buffer[index - 1].X;
                movedY += buffer[index].Y - buffer[index - 1].Y;
                int current = 0;
                // Checks run in the order down, up, right, left, and a direction equal to the
                // previous one is skipped. Continued motion the same way never repeats a digit,
                // and a diagonal past both thresholds yields the vertical direction first.
                if (last != 3 && movedY > gestureThreshold) current = 3;
                else if (last != 1 && movedY < -gestureThreshold) current = 1;
                else if (last != 2 && movedX > gestureThreshold) current = 2;
                else if (last != 4 && movedX < -gestureThreshold) current = 4;

                if (current != 0 && last != current)
                {
                    gesture += current;
                    last = current;
                    // Resetting both sums makes each new direction measured from the point where
                    // the previous one was recognised.
                    movedX = 0;
                    movedY = 0;
                }
            }
            return gesture;
        }

        /// <summary>
        /// Delegate holder that AddonManager registers with the observer; the constructor fills its
        /// key-down, key-up and mouse-move slots.
        /// </summary>
        public CyrozoControlEventHandler ControlEventHandler = new CyrozoControlEventHandler();

        public GestureAddonContext(CyrozoContext cyrozoContext)
        {
            ControlEventHandler._onMouseMove += new CyrozoControlEventHandler.ControlHandler(OnMouseMove);
            // The handlers named OnMouseDown and OnMouseUp are attached to key down and key up,
            // and they start or finish a gesture when the key's binding is View.Gesture.
            ControlEventHandler._onKeyDown += new CyrozoControlEventHandler.ControlKeyHandler(OnMouseDown);
            ControlEventHandler._onKeyUp += new CyrozoControlEventHandler.ControlKeyHandler(OnMouseUp);
        }

        void OnMouseMove(CyrozoContext cyrozoContext)
        {
            // Records only between the gesture key going down and up: the key-down handler seeds
            // the first point and BufferClear zeroes the count afterwards. The refresh lets
            // NodeOfGesture redraw the trail.
            if (bufferIndex > 0)
            {
                BufferAdd(cyrozoContext.documentContext.MousePosition);
                cyrozoContext.screenContext.Refresh();
            }
        }

        private void OnMouseDown(CyrozoContext cyrozoContext, Keys keycode)
        {
            // Looks the key up with no modifier, so only bindings stored with Keys.None match; a
            // key with no binding is ignored.
            KeyBind keyBind = KeyBindManager.Instance.FindBind(Keys.None, keycode);
            if (keyBind == null) return;
            if (keyBind.command == "View.Gesture")
            {
                // Clearing and then adding the current position starts a new gesture with one
                // point, which also enables recording in OnMouseMove.
                BufferClear();
                BufferAdd(cyrozoContext.documentContext.MousePosition);
            }
        }

        void OnMouseUp(CyrozoContext cyrozoContext, Keys keycode)
        {
            KeyBind keyBind = KeyBindManager.Instance.FindBind(Keys.None, keycode);
            if (keyBind == null) return;
            if (keyBind.command == "View.Gesture")
            {
                // The gesture string is matched as a whole. An unbound gesture, or a bind whose
                // command is not in CommandMap, runs nothing, but the buffer is still cleared.
                string gesture = AnalyzeCommand();
                GestureBind gestureBind = GestureBindManager.Instance.FindBind(gesture);
                if (gestureBind != null && CommandManager.Instance.CommandMap.ContainsKey(gestureBind.command))
                {
                    MessageWidgetFactory.Instance.Message = CommandManager.Instance.CommandMap[gestureBind.command].Name;
                    Log.Write(CommandManager.Instance.CommandMap[gestureBind.command].Name);
                    CommandManager.Instance.CommandMap[gestureBind.command].Execute(cyrozoContext);
                }
                // Clearing before the refresh drops bufferIndex below 2, so the next Draw paints
                // no trail.
                BufferClear();
                cyrozoContext.screenContext.Refresh();
            }
        }
    }

    class NodeOfGesture : Drawer
    {
        [System.Xml.Serialization.XmlIgnore]
        GestureAddonContext hostcontrol;

        public NodeOfGesture(GestureAddonContext host)
        {
            hostcontrol = host;
        }

        public override void Draw(DrawerContext drawerContext)
        {
            // A line needs at least two points, so nothing is drawn until a mouse move has been
            // recorded after the key went down.
            if (hostcontrol.bufferIndex >= 2)
            {
                // Pads every slot past the recorded points with the last point, so DrawLines over
                // the whole fixed-size array adds only zero-length segments beyond the gesture.
                for (int index = hostcontrol.bufferIndex; index < hostcontrol.buffer.Length; index++)
                {
                    hostcontrol.buffer[index] = hostcontrol.buffer[hostcontrol.bufferIndex - 1];
                }
                drawerContext.graphics.DrawLines(Pens.Red, hostcontrol.buffer);
                string gesture = hostcontrol.AnalyzeCommand();
                //1:=up, 2:=right, 3:=down, 4=left
                Bitmap drawImage = BRADANIX.Properties.Resources.icons;
                // Centres the row of icons, each taking 36 pixels (32 wide plus a 4-pixel gap).
                // With width 400 and gesture "32", the row starts at (400-72)/2 = 164, so the
                // icons sit at x 164 and 200.
                int gestureImagesX = (drawerContext.Width - 36 * gesture.Length) / 2;
                int gestureImagesY = 40;
                for (int gestureIndex = 0; gestureIndex < gesture.Length; gestureIndex++)
                {
                    // Maps digit '1' to column 0 of the icon strip, so each direction picks the
                    // 32-pixel-wide cell at direction*32.
                    int direction = gesture[gestureIndex] - '1';
                    drawerContext.graphics.DrawImage(drawImage,
                        new Rectangle(gestureImagesX + 36 * gestureIndex, gestureImagesY, 32, 32),
                        direction * 32, 0, 32, 32, GraphicsUnit.Pixel
                        );
                }

                GestureBind gestureBind = GestureBindManager.Instance.FindBind(gesture);
                // Cleared first so the message shows a command name only while the current partial
                // gesture matches a bind.
                MessageWidgetFactory.Instance.Message = "";
                if (gestureBind != null && CommandManager.Instance.CommandMap.ContainsKey(gestureBind.command))
                {
                    MessageWidgetFactory.Instance.Message = CommandManager.Instance.CommandMap[gestureBind.command].Name;
                }
            }
        }
    }

    public class GestureAddonFactory : AddonFactory
    {
        public GestureAddonFactory()
        {
            Name = "Gesture";
        }

        public override Addon Create(CyrozoContext cyrozoContext)
        {
            // One context backs both elements, so the event handler that fills the buffer and the
            // drawer that reads it see the same points.
            GestureAddonContext gestureAddonContext = new GestureAddonContext(cyrozoContext);

            return new Addon
            {
                Elements =
                {
                    new AddonElement("ControlEventHandler", AddonElement.TypeIdCode.ControlEventHandler, gestureAddonContext.ControlEventHandler),
                    new AddonElement("GestureLine", AddonElement.TypeIdCode.Drawer, new NodeOfGesture(gestureAddonContext)),
                }
            };
        }
    }
}
