/*
 * Drives the shared Canvas through mouse, wheel and key input, then checks document elements, the
 * camera and pixels of rendered frames. Every test but the first calls Reset, because the
 * fixture's document and camera carry over from test to test. The first test instead reads
 * FrameAtStart and CameraAtStart, which were captured when the fixture started. Coordinates assume
 * the reset view shows document 0,0 at screen 400,300 at scale 1, so an element at 0,0 sized 100
 * by 30 covers screen 400..500 by 300..330. Waits poll up to 100 times at 50 ms, about five
 * seconds, for work the program finishes off the test thread.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BRADANIX.ApplicationMain.Addons.Standard;
using BRADANIX.Core;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel, which matters because they all share one
/// Canvas.
/// </summary>
[Collection("canvas")]
public class CanvasTests
{
    readonly Canvas canvas;

    public CanvasTests(Canvas canvas)
    {
        this.canvas = canvas;
    }

    [Fact]
    public void StartLoadsTheDocumentDrawsItAndMovesToTheFirstView()
    {
        // A pixel far from any text should show the stretched background: mostly blue, little red.
        Color background = canvas.FrameAtStart.GetPixel(700, 500);
        Assert.True(background.B > 200 && background.R < 60, "background.jpg is drawn stretched: " + background);
        // The saved view puts document 100,50 at screen 500,300 at scale 2: the loaded text is there.
        Assert.Equal(new[] { 100f, 50f, 2f, 500f }, new[] { canvas.CameraAtStart.ViewX, canvas.CameraAtStart.ViewY, canvas.CameraAtStart.ViewScale, canvas.CameraAtStart.ScreenX });
        // White text pixels must appear at and to the right of the saved screen point, and none
        // anywhere to its left.
        Assert.True(Canvas.WhitePixels(canvas.FrameAtStart, new Rectangle(500, 300, 200, 60)) > 50);
        Assert.Equal(0, Canvas.WhitePixels(canvas.FrameAtStart, new Rectangle(0, 300, 490, 300)));
    }

    [Fact]
    public void FolderViewerListsItsFolderAndFollowsChanges()
    {
        canvas.Reset();
        string folder = Path.Combine(canvas.Folder, "viewed");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "one.txt"), "1");
        // Placed at -100,-100 it draws at screen 300,200. Its 32-high header is followed by one
        // 24-high row per entry, so one file gives h 56 with its row at y 232.
        var viewer = canvas.Add(Canvas.Element("FolderViewer", "Viewer", -100, -100, 256, 32, "Shortcut", folder));
        Assert.Equal("56", viewer["h"]);
        Assert.True(Canvas.WhitePixels(canvas.Render(), new Rectangle(300, 232, 200, 24)) > 20);

        File.WriteAllText(Path.Combine(folder, "two.txt"), "2");
        // The viewer notices the new file in the background, so the loop waits for h to change.
        // Then 80 = 32 + 2 × 24, and the second row sits at y 256.
        for (int i = 0; i < 100 && viewer["h"] == "56"; i++) Thread.Sleep(50);
        Assert.Equal("80", viewer["h"]);
        Assert.True(Canvas.WhitePixels(canvas.Render(), new Rectangle(300, 256, 200, 24)) > 20);
    }

    [Fact]
    public void ClickBandAndDragSelectAndMove()
    {
        canvas.Reset();
        var a = canvas.Add(Canvas.Element("Text", "A", 0, 0, 100, 30, "Text", "A"));
        var b = canvas.Add(Canvas.Element("Text", "B", 200, 0, 100, 30, "Text", "B"));

        // The band from 390,250 to 720,340 encloses A at screen 400..500 and B at 600..700, so
        // both get selected.
        canvas.Drag(MouseButtons.Left, new Point(390, 250), new Point(720, 340));
        Assert.Equal(new[] { "1", "1" }, new[] { a["select"], b["select"] });

        // A plain click on A replaces the selection rather than adding to it.
        canvas.Click(MouseButtons.Left, 410, 310);
        Assert.Equal(new[] { "1", "0" }, new[] { a["select"], b["select"] });

        // Dragging the selected A by 50,30 screen pixels at scale 1 moves it by 50,30 in the
        // document; B, no longer selected, stays put.
        canvas.Drag(MouseButtons.Left, new Point(410, 310), new Point(460, 340));
        Assert.Equal(new[] { "50", "30", "200", "0" }, new[] { a["x"], a["y"], b["x"], b["y"] });
    }

    [Fact]
    public void DoubleClickOpensShortcutAndFolderViewerRow()
    {
        canvas.Reset();
        string folder = Path.Combine(canvas.Folder, "programs");
        Directory.CreateDirectory(folder);
        string shortcut = Script(Path.Combine(canvas.Folder, "open.sh"), "shortcut");
        Script(Path.Combine(folder, "open.sh"), "row");
        canvas.Add(Canvas.Element("Shortcut", "S", 0, 0, 256, 32, "Shortcut", shortcut));
        canvas.Add(Canvas.Element("FolderViewer", "F", 0, 100, 256, 32, "Shortcut", folder));
        canvas.Add(Canvas.Element("Shortcut", "Gone", 0, -100, 256, 32, "Shortcut", Path.Combine(canvas.Folder, "gone.sh")));

        // Gone sits at screen y 200, S at 300 and the viewer's first row at 400 + 32.
        // Double-clicking Gone, whose file doesn't exist, must not keep the other two from
        // opening.
        canvas.DoubleClick(410, 210);
        canvas.DoubleClick(410, 310);
        canvas.DoubleClick(410, 400 + 32 + 5);

        string marker = Path.Combine(canvas.Folder, "opened");
        // Both scripts append to the same marker from separate processes, so the lines are sorted
        // before comparing.
        for (int i = 0; i < 100 && (!File.Exists(marker) || File.ReadAllLines(marker).Length < 2); i++) Thread.Sleep(50);
        Assert.Equal(new[] { "row", "shortcut" }, File.ReadAllLines(marker).OrderBy(l => l));
    }

    string Script(string path, string word)
    {
        // Writes a shell script that appends word as one line to the shared opened marker, then
        // makes it executable with chmod so it can be started directly.
        File.WriteAllText(path, "#!/bin/sh\necho " + word + " >> '" + Path.Combine(canvas.Folder, "opened") + "'\n");
        System.Diagnostics.Process.Start("chmod", "+x '" + path + "'").WaitForExit();
        return path;
    }

    [Fact]
    public void MiddleDragPansAndEachFrameIsDrawnAfresh()
    {
        canvas.Reset();
        canvas.Add(Canvas.Element("Text", "A", 0, 0, 100, 30, "Text", "Panned"));
        Bitmap frame = canvas.Render();
        Assert.True(Canvas.WhitePixels(frame, new Rectangle(400, 300, 100, 30)) > 20);

        // Dragging the middle button 100 left and 50 up moves the view by 100,50 in the document
        // at scale 1.
        canvas.Drag(MouseButtons.Middle, new Point(400, 300), new Point(300, 250));
        Assert.Equal(100f, canvas.Context.CurrentCamera2D.ViewX);
        Assert.Equal(50f, canvas.Context.CurrentCamera2D.ViewY);
        // Rendering into the same bitmap must clear the old frame: the text's previous spot has to
        // end up empty.
        canvas.Render(frame);
        Assert.Equal(0, Canvas.WhitePixels(frame, new Rectangle(400, 300, 100, 30)));
        Assert.True(Canvas.WhitePixels(frame, new Rectangle(300, 250, 100, 30)) > 20);
    }

    [Fact]
    public void WheelPagesAndCtrlTravelZoomWithinLimits()
    {
        canvas.Reset();
        var camera = canvas.Context.CurrentCamera2D;
        // One wheel notch of 120 raises the scale from 1 to 1.1 and shows the command's name.
        canvas.Wheel(120);
        Assert.Equal(1.1f, camera.ViewScale, 3);
        Assert.Equal("Camera2D.ZoomIn", MessageWidgetFactory.Instance.Message);
        // Page Down zooms out before the negative wheel notch, and the two together take 1.1 to
        // 0.9.
        canvas.Key(Keys.Next);
        canvas.Wheel(-120);
        Assert.Equal(0.9f, camera.ViewScale, 3);

        // ViewScale is set through Ui so the change happens on the UI thread. The next two keys
        // show the scale clamping at 0.05 from below and 10 from above.
        canvas.Ui(() => camera.ViewScale = 0.1f);
        canvas.Key(Keys.Next);
        Assert.Equal(0.05f, camera.ViewScale, 3);
        canvas.Ui(() => camera.ViewScale = 9.95f);
        canvas.Key(Keys.Prior);
        Assert.Equal(10f, camera.ViewScale, 3);

        canvas.Ui(() => camera.ViewScale = 1f);
        // With Control held, horizontal mouse travel zooms. Moving 100 pixels right from 400
        // doubles the scale from 1 to 2, and a far move left hits the 0.05 floor.
        canvas.Move(400, 300);
        canvas.KeyDown(Keys.ControlKey);
        canvas.Move(500, 300);
        Assert.Equal(2f, camera.ViewScale, 3);
        canvas.Move(-1000, 300);
        Assert.Equal(0.05f, camera.ViewScale, 3);
        // Once Control is released, mouse movement no longer changes the scale.
        canvas.KeyUp(Keys.ControlKey);
        canvas.Move(500, 300);
        Assert.Equal(0.05f, camera.ViewScale, 3);
    }

    [Fact]
    public void RightDragDrawsItsTrailAndDirectionsThenRunsTheCommandOnRelease()
    {
        canvas.Reset();
        var a = canvas.Add(Canvas.Element("Text", "A", 30, 100, 100, 30, "Text", "A", "select", "1"));
        var b = canvas.Add(Canvas.Element("Text", "B", 10, 200, 100, 30, "Text", "B", "select", "1"));
        // The trail goes 60 pixels right and then back to the start, making a right-then-left
        // gesture.
        canvas.Press(MouseButtons.Right, 400, 300);
        for (int x = 405; x <= 460; x += 5) canvas.Move(x, 300, MouseButtons.Right);
        for (int x = 455; x >= 400; x -= 5) canvas.Move(x, 300, MouseButtons.Right);

        Bitmap frame = canvas.Render();
        // Counts strongly red pixels along row 300, where the trail was drawn.
        int red = Enumerable.Range(400, 60).Count(x => frame.GetPixel(x, 300).R > 200 && frame.GetPixel(x, 300).G < 60);
        Assert.True(red > 50, red + " red trail pixels");
        // The box near the top centre holds the drawn directions. The gesture's command is shown
        // but not yet run, so the x values are unchanged.
        Assert.True(Canvas.WhitePixels(frame, new Rectangle(364, 40, 72, 32)) > 100);
        Assert.Equal("Selected.Left", MessageWidgetFactory.Instance.Message);
        Assert.Equal(new[] { "30", "10" }, new[] { a["x"], b["x"] });

        // Release runs Selected.Left, which moves both selected texts to the smallest left edge,
        // 10, and clears the directions.
        canvas.Release(MouseButtons.Right, 400, 300);
        Assert.Equal(new[] { "10", "10" }, new[] { a["x"], b["x"] });
        Assert.Equal(0, Canvas.WhitePixels(canvas.Render(), new Rectangle(364, 40, 72, 32)));
    }

    [Fact]
    public void CameraViewsAreAddedVisitedAndRemoved()
    {
        canvas.Reset();
        var camera = canvas.Context.CurrentCamera2D;
        // Answer supplies the name the A key prompts for, adding a Camera2D view at the current
        // camera position. The pan in between gives Second a ViewX of 200.
        canvas.Answer("First", () => canvas.Key(Keys.A));
        canvas.Drag(MouseButtons.Middle, new Point(400, 300), new Point(200, 300));
        canvas.Answer("Second", () => canvas.Key(Keys.A));
        Assert.Equal(new[] { "First", "Second" }, canvas.Document.ObjectList.Where(e => e.ClassName == "Camera2D").Select(e => e.Name));

        // Z, the gesture 2 and Home each start an animated move, so the camera is read only after
        // WaitWhileAnimating. Home returns to First.
        canvas.Key(Keys.Z);
        canvas.WaitWhileAnimating();
        Assert.Equal(0f, camera.ViewX);
        canvas.Gesture("2");
        canvas.WaitWhileAnimating();
        Assert.Equal(200f, camera.ViewX);
        canvas.Key(Keys.Home);
        canvas.WaitWhileAnimating();
        Assert.Equal(0f, camera.ViewX);

        // B removes the view currently shown, First, both from the document and from
        // CameraManager's list.
        canvas.Key(Keys.B);
        Assert.Equal(new[] { "Second" }, canvas.Document.ObjectList.Where(e => e.ClassName == "Camera2D").Select(e => e.Name));
        Assert.Single(CameraManager.Instance._cameraList);
    }

    [Fact]
    public void ViewSavedWithoutAScaleIsVisitedAtScaleOne()
    {
        canvas.Reset();
        // A saved view with no ViewScale attribute.
        canvas.Add(Canvas.Element("Camera2D", "Old", 0, 0, 0, 0, "ViewX", "50", "ViewY", "0", "ScreenX", "400", "ScreenY", "300",
            "DocumentX0", "-350", "DocumentY0", "-300", "DocumentX1", "450", "DocumentY1", "300"));
        canvas.Key(Keys.Home);
        canvas.WaitWhileAnimating();
        Assert.Equal(new[] { 50f, 1f }, new[] { canvas.Context.CurrentCamera2D.ViewX, canvas.Context.CurrentCamera2D.ViewScale });
    }

    [Fact]
    public void HomeWithNoSavedViewLeavesTheView()
    {
        canvas.Reset();
        // Pans to ViewX 100 with no Camera2D in the document, so Home has nowhere to go.
        canvas.Drag(MouseButtons.Middle, new Point(400, 300), new Point(300, 300));
        canvas.Key(Keys.Home);
        canvas.WaitWhileAnimating();
        Assert.Equal(100f, canvas.Context.CurrentCamera2D.ViewX);
    }
}
