using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BRADANIX.Core;
using BRADANIX.Core.ApplicationMain;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("canvas")]
public class CanvasCollection : ICollectionFixture<Canvas> { }

/// <summary>
/// One started program per test process (its managers are process-wide): CyrozoMain.Start on a
/// borderless 800x600 form, run on its own UI thread. Its document starts with a Text and a
/// Camera2D view saved with its screen anchor at 500,300, off the control's centre.
/// Input goes through the control's own event methods, so key binds, addons and commands are
/// joined as the program joins them.
/// </summary>
public sealed class Canvas : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "nodegraph-tests-" + Guid.NewGuid().ToString("N"));
    public readonly string DocumentFile;
    public Form Form;
    public CyrozoMain Main;
    public NodeGraphControl Control;
    public CyrozoContext Context;
    public Camera2D CameraAtStart;
    public Bitmap FrameAtStart;

    public Canvas()
    {
        Directory.CreateDirectory(Folder);
        DocumentFile = Path.Combine(Folder, "worldmemory.xml");
        var document = new Document();
        document.Add(Element("Text", "Loaded", 100, 50, 100, 30, "Text", "Loaded"));
        document.Add(Element("Camera2D", "Start", 0, 0, 0, 0, "ViewX", "100", "ViewY", "50", "ViewScale", "2", "ScreenX", "500", "ScreenY", "300",
            "DocumentX0", "-500", "DocumentY0", "-500", "DocumentX1", "-400", "DocumentY1", "-400"));
        document.Serialize(DocumentFile);
        using (var background = new Bitmap(16, 16))
        {
            using (var graphics = Graphics.FromImage(background)) graphics.Clear(Color.Blue);
            background.SetPixel(0, 0, Color.Red);
            background.Save(Path.Combine(Folder, "background.jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
        }

        var started = new ManualResetEvent(false);
        var ui = new Thread(() =>
        {
            Form = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(800, 600) };
            Main = new CyrozoMain(new[] { "NodeGraph.exe", DocumentFile });
            Main.Start(Form);
            Control = (NodeGraphControl)Form.Controls[0];
            Context = Control.cyrozoContext;
            CameraAtStart = Context.CurrentCamera2D.Duplicate();
            Form.Shown += (s, e) => { FrameAtStart = Render(); started.Set(); };
            Application.Run(Form);
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.IsBackground = true;
        ui.Start();
        Assert.True(started.WaitOne(60000), "the program did not start");
    }

    public void Dispose()
    {
        Ui(() => Form.Close());
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }

    public static DocumentElement Element(string className, string name, int x, int y, int w, int h, params string[] properties)
    {
        var element = new DocumentElement { ClassName = className, Name = name };
        element["x"] = x.ToString();
        element["y"] = y.ToString();
        element["w"] = w.ToString();
        element["h"] = h.ToString();
        for (int i = 0; i < properties.Length; i += 2) element[properties[i]] = properties[i + 1];
        return element;
    }

    /// <summary>
    /// A PNG in the document folder: transparent but for a red top-left pixel.
    /// </summary>
    public string Picture(string name, int width, int height)
    {
        string path = Path.Combine(Folder, name);
        using (var bitmap = new Bitmap(width, height))
        {
            bitmap.SetPixel(0, 0, Color.Red);
            bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
        }
        return path;
    }

    public static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public Document Document { get { return Context.documentContext.document; } }

    public DocumentElement Named(string name) { return Ui(() => Document.ObjectList.FirstOrDefault(e => e.Name == name)); }

    public DocumentElement Add(DocumentElement element) { Ui(() => Document.Add(element)); return element; }

    /// <summary>
    /// An empty document with its identity counter at 0, as a new one, no saved views, nothing
    /// selected, and the camera at scale 1 with document 0,0 at the centre of the screen. The real pointer goes to the screen's far corner,
    /// away from the form, and the events the form already had from it are handled, so that it moves
    /// the mouse position the tests set no more.
    /// </summary>
    public void Reset()
    {
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdotool", "mousemove 10000 10000") { UseShellExecute = false }).WaitForExit();
        Thread.Sleep(200);
        Ui(() => Application.DoEvents());
        Ui(() =>
        {
            foreach (var element in Document.ObjectList.ToList()) Document.Remove(element);
            Document.IdentityCounter = 0;
            CameraManager.Instance._cameraList.Clear();
            CameraManager.Instance.TargetCamera2D = null;
            Context.CurrentCamera2D.ViewScale = 1;
            Context.CurrentCamera2D.ViewX = 0;
            Context.CurrentCamera2D.ViewY = 0;
            Context.CurrentCamera2D.ScreenX = 400;
            Context.CurrentCamera2D.ScreenY = 300;
        });
        WaitWhileAnimating();
    }

    public void Ui(Action action) { Control.Invoke(action); }

    public T Ui<T>(Func<T> function) { return (T)Control.Invoke(function); }

    void Raise(string method, EventArgs args)
    {
        Ui(() => typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null).Invoke(Control, new object[] { args }));
    }

    public void KeyDown(Keys key) { Raise("OnKeyDown", new KeyEventArgs(key)); }

    public void KeyUp(Keys key) { Raise("OnKeyUp", new KeyEventArgs(key)); }

    public void Key(Keys key)
    {
        KeyDown(key);
        KeyUp(key);
    }

    public void Move(int x, int y, MouseButtons held = MouseButtons.None) { Raise("OnMouseMove", new MouseEventArgs(held, 0, x, y, 0)); }

    public void Press(MouseButtons button, int x, int y)
    {
        Move(x, y);
        Raise("OnMouseDown", new MouseEventArgs(button, 1, x, y, 0));
    }

    public void Release(MouseButtons button, int x, int y)
    {
        Raise("OnMouseUp", new MouseEventArgs(button, 1, x, y, 0));
        Raise("OnMouseClick", new MouseEventArgs(button, 1, x, y, 0));
    }

    public void Click(MouseButtons button, int x, int y)
    {
        Press(button, x, y);
        Release(button, x, y);
    }

    public void DoubleClick(int x, int y)
    {
        Click(MouseButtons.Left, x, y);
        Raise("OnDoubleClick", EventArgs.Empty);
    }

    /// <summary>
    /// Drops at the control's point x,y, given to the event in screen coordinates as a drag gives
    /// it; no mouse move comes with it.
    /// </summary>
    public void Drop(DataObject data, int x, int y)
    {
        Point screen = Ui(() => Control.PointToScreen(new Point(x, y)));
        Raise("OnDragDrop", new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.All));
    }

    public void Wheel(int delta) { Raise("OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta)); }

    /// <summary>
    /// Presses the button at the first point, moves through the others in 5 pixel steps and
    /// releases at the last.
    /// </summary>
    public void Drag(MouseButtons button, params Point[] path)
    {
        Press(button, path[0].X, path[0].Y);
        Point at = path[0];
        foreach (Point to in path.Skip(1))
        {
            int steps = Math.Max(Math.Abs(to.X - at.X), Math.Abs(to.Y - at.Y)) / 5;
            for (int i = 1; i <= steps; i++) Move(at.X + (to.X - at.X) * i / steps, at.Y + (to.Y - at.Y) * i / steps, button);
            at = to;
        }
        Release(button, at.X, at.Y);
    }

    /// <summary>
    /// A right-button drag of 60 pixels a stroke; digits 1 up, 2 right, 3 down, 4 left.
    /// </summary>
    public void Gesture(string strokes, int x = 400, int y = 300)
    {
        var path = new List<Point> { new Point(x, y) };
        foreach (char stroke in strokes)
        {
            if (stroke == '1') y -= 60;
            if (stroke == '2') x += 60;
            if (stroke == '3') y += 60;
            if (stroke == '4') x -= 60;
            path.Add(new Point(x, y));
        }
        Drag(MouseButtons.Right, path.ToArray());
    }

    /// <summary>
    /// Does the action on the UI thread and answers the text dialog it opens: types the text and
    /// presses OK, or Cancel when text is null.
    /// </summary>
    public void Answer(string text, Action action)
    {
        IAsyncResult running = Control.BeginInvoke(action);
        Form dialog = null;
        for (int i = 0; i < 600 && dialog == null; i++)
        {
            Thread.Sleep(50);
            dialog = Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Controls.OfType<TextBox>().Any()));
        }
        Assert.NotNull(dialog);
        Ui(() =>
        {
            dialog.Controls.OfType<TextBox>().Single().Text = text ?? "";
            ((Button)(text == null ? dialog.CancelButton : dialog.AcceptButton)).PerformClick();
        });
        Control.EndInvoke(running);
    }

    public void WaitWhileAnimating()
    {
        for (int i = 0; i < 200 && Ui(() => Context.cameraController.IsAnimating()); i++) Thread.Sleep(25);
    }

    /// <summary>
    /// The control's frame as it paints it, over the given earlier frame or a new one.
    /// </summary>
    public Bitmap Render(Bitmap frame = null)
    {
        return Ui(() =>
        {
            frame = frame ?? new Bitmap(Control.Width, Control.Height);
            Control.DrawToBitmap(frame, new Rectangle(0, 0, frame.Width, frame.Height));
            return frame;
        });
    }

    /// <summary>
    /// Number of white pixels in the area: texts and outlines on the canvas are drawn white, the
    /// log and the backgrounds darker.
    /// </summary>
    public static int WhitePixels(Bitmap frame, Rectangle area)
    {
        int count = 0;
        for (int x = Math.Max(area.Left, 0); x < Math.Min(area.Right, frame.Width); x++)
            for (int y = Math.Max(area.Top, 0); y < Math.Min(area.Bottom, frame.Height); y++)
                if (frame.GetPixel(x, y).GetBrightness() > 0.9f) count++;
        return count;
    }
}
