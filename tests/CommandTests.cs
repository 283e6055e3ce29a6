/*
 * Runs the program's commands by key, gesture and popup menu on the shared Canvas, then checks the
 * resulting document elements, files, clipboard and camera. Canvas.Answer supplies the text a
 * command prompts for. Document and clipboard reads go through Ui so they happen on the UI thread.
 * Gestures are digit strings passed to Canvas.Gesture, and each test pins down which command a
 * string runs by its effect.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using BRADANIX.Core;
using Xunit;

[Collection("canvas")]
public class CommandTests
{
    readonly Canvas canvas;

    public CommandTests(Canvas canvas)
    {
        this.canvas = canvas;
    }

    DocumentElement[] OfClass(string className)
    {
        // Copies the matching elements into an array on the UI thread, so callers get a snapshot
        // instead of a live query over ObjectList.
        return canvas.Ui(() => canvas.Document.ObjectList.Where(e => e.ClassName == className).ToArray());
    }

    [Fact]
    public void TextIsAddedAtTheMouseEditedAndRemovedWhenEmptied()
    {
        canvas.Reset();
        canvas.Move(450, 320);
        // Cancelling the prompt, given as a null answer, adds nothing.
        canvas.Answer(null, () => canvas.Key(Keys.E));
        Assert.Empty(OfClass("Text"));
        // The mouse at 450,320 is document 50,20 under the reset view, so the new text is placed
        // there.
        canvas.Answer("A", () => canvas.Key(Keys.E));
        var text = OfClass("Text").Single();
        Assert.Equal(new[] { "50", "20", "A" }, new[] { text["x"], text["y"], text["Text"] });
        int width = int.Parse(text["w"]);

        // Selects the text so the 21432 gesture over it edits it.
        canvas.Click(MouseButtons.Left, 455, 325);
        // Area just right of the short text; the longer text must spill into it after the edit.
        var right = new Rectangle(450 + width + 10, 320, 200, int.Parse(text["h"]));
        Assert.Equal(0, Canvas.WhitePixels(canvas.Render(), right));
        canvas.Answer("A longer text", () => canvas.Gesture("21432", 455, 325));
        Assert.Equal("A longer text", text["Text"]);
        Assert.True(int.Parse(text["w"]) > width);
        Assert.True(Canvas.WhitePixels(canvas.Render(), right) > 50);

        // Editing a text down to the empty string removes the element.
        canvas.Answer("", () => canvas.Gesture("21432", 455, 325));
        Assert.Empty(OfClass("Text"));
    }

    [Fact]
    public void SelectedTextsAreCopiedAndClipboardTextIsPasted()
    {
        canvas.Reset();
        canvas.Add(Canvas.Element("Text", "A", 0, 0, 100, 30, "Text", "one", "select", "1"));
        canvas.Add(Canvas.Element("Text", "B", 0, 50, 100, 30, "Text", "two"));
        canvas.Add(Canvas.Element("Text", "C", 0, 100, 100, 30, "Text", "three", "select", "1"));
        // Only selected texts are copied, in document order, each followed by a blank line.
        canvas.Key(Keys.C);
        Assert.Equal("one\n\nthree\n\n", canvas.Ui(() => Clipboard.GetText()));

        canvas.Ui(() => Clipboard.SetText("pasted"));
        canvas.Move(300, 200);
        // The pasted text goes to the mouse position, screen 300,200, which is document -100,-100.
        canvas.Key(Keys.V);
        var pasted = OfClass("Text").Last();
        Assert.Equal(new[] { "-100", "-100", "pasted" }, new[] { pasted["x"], pasted["y"], pasted["Text"] });
    }

    [Fact]
    public void F2RenamesTheFileBehindTheSelectedShortcut()
    {
        canvas.Reset();
        string file = Path.Combine(canvas.Folder, "old.txt");
        File.WriteAllText(file, "kept");
        var shortcut = canvas.Add(Canvas.Element("Shortcut", "S", 0, 0, 256, 32, "Shortcut", file, "select", "1"));
        var right = new Rectangle(470, 300, 200, 32);
        Assert.Equal(0, Canvas.WhitePixels(canvas.Render(), right));

        // The answer replaces only the name. The extension is kept, the file moves with its
        // contents, the shortcut follows it, and its wider label is drawn further right.
        canvas.Answer("a much longer name", () => canvas.Key(Keys.F2));

        string renamed = Path.Combine(canvas.Folder, "a much longer name.txt");
        Assert.Equal(renamed, shortcut["Shortcut"]);
        Assert.False(File.Exists(file));
        Assert.Equal("kept", File.ReadAllText(renamed));
        Assert.True(Canvas.WhitePixels(canvas.Render(), right) > 50);
    }

    [Fact]
    public void DRemovesTheSelection()
    {
        canvas.Reset();
        canvas.Add(Canvas.Element("Text", "A", 0, 0, 100, 30, "Text", "A", "select", "1"));
        canvas.Add(Canvas.Element("Text", "B", 0, 50, 100, 30, "Text", "B"));
        canvas.Key(Keys.D);
        Assert.Equal(new[] { "B" }, OfClass("Text").Select(e => e.Name));
    }

    [Fact]
    public void GesturesAlignTheSelectionAndZoomToFitIt()
    {
        canvas.Reset();
        var a = canvas.Add(Canvas.Element("Text", "A", 0, 0, 100, 30, "Text", "A", "select", "1"));
        var b = canvas.Add(Canvas.Element("Text", "B", 50, 100, 200, 50, "Text", "B", "select", "1"));
        var c = canvas.Add(Canvas.Element("Text", "C", 500, 500, 10, 10, "Text", "C"));

        // 42 aligns right edges to the rightmost one, 250, so A at x 0 with width 100 moves to
        // 150. The unselected C stays.
        canvas.Gesture("42");
        Assert.Equal(new[] { "150", "50", "500" }, new[] { a["x"], b["x"], c["x"] });
        // 13 aligns bottoms to the lowest, 150, so A of height 30 goes to 120. Then 31 aligns tops
        // to the highest, 100.
        canvas.Gesture("13");
        Assert.Equal(new[] { "120", "100", "500" }, new[] { a["y"], b["y"], c["y"] });
        canvas.Gesture("31");
        Assert.Equal(new[] { "100", "100", "500" }, new[] { a["y"], b["y"], c["y"] });

        // 1234 zooms to fit the selection's bounds, x 50..250 and y 100..150, centring the view on
        // 150,125.
        canvas.Gesture("1234");
        canvas.WaitWhileAnimating();
        var camera = canvas.Context.CurrentCamera2D;
        Assert.Equal(new[] { 150f, 125f, 3.8f }, new[] { camera.ViewX, camera.ViewY, (float)Math.Round(camera.ViewScale, 3) });
    }

    [Fact]
    public void SaveGestureWritesTheDocumentAndKeepsTheOldFile()
    {
        canvas.Reset();
        // An element with no position or size must survive the save as well.
        canvas.Add(new DocumentElement { ClassName = "Note", Name = "Bare" });
        canvas.Add(Canvas.Element("Text", "Text1", 0, 0, 100, 30, "Text", "saved"));
        // Lists the backup copies the save leaves next to the document, excluding the document
        // itself. Old ones are deleted first so exactly one new one can be found.
        Func<string[]> backups = () => Directory.GetFiles(canvas.Folder, "worldmemory.xml.*").Where(f => f != canvas.DocumentFile).ToArray();
        foreach (string backup in backups()) File.Delete(backup);
        File.WriteAllText(canvas.DocumentFile, "old");

        canvas.Gesture("24321");

        string kept = backups().Single();
        Assert.Equal("old", File.ReadAllText(kept));
        var saved = new Document().Deserialize(canvas.DocumentFile);
        Assert.Equal(new[] { "Bare", "Text1" }, saved.ObjectList.Select(e => e.Name));
        Assert.Equal("saved", saved.ObjectList[1]["Text"]);
        // The next generated name for a Text after Text1 is Text2.
        Assert.Equal("Text2", saved.IdentityName("Text"));
    }

    [Fact]
    public void UploadGesturePostsTheDocumentAndEveryCachedPicture()
    {
        canvas.Reset();
        string picture = canvas.Picture("upload.png", 8, 6);
        canvas.Add(Canvas.Element("Picture", "P", 0, 0, 8, 6, "Picture", picture));
        string received = Path.Combine(canvas.Folder, "received");

        int port = Canvas.FreePort();
        // UploadServer.exe runs as a separate process and saves what it receives into received.
        var server = Process.Start(new ProcessStartInfo("mono", "UploadServer.exe " + port + " \"" + received + "\"")
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            UseShellExecute = false,
            RedirectStandardOutput = true,
        });
        IWebProxy proxy = WebRequest.DefaultWebProxy;
        try
        {
            // The server's first output line is read before uploading, so the upload isn't sent
            // before the server listens.
            server.StandardOutput.ReadLine();
            // All web requests are routed through the local server as a proxy. The previous proxy
            // is restored and the server killed even if the upload throws.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            canvas.Gesture("3131");
        }
        finally
        {
            WebRequest.DefaultWebProxy = proxy;
            server.Kill();
        }

        // The document and the cached picture must arrive byte for byte.
        Assert.Equal(File.ReadAllBytes(canvas.DocumentFile), File.ReadAllBytes(Path.Combine(received, "worldmemory.xml")));
        Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(Path.Combine(received, "upload.png")));
    }

    [Fact]
    public void PopupMenuListsAndRunsCommands()
    {
        canvas.Reset();
        canvas.Add(Canvas.Element("Text", "A", 0, 0, 100, 30, "Text", "A", "select", "1"));
        // 212 opens the popup menu.
        canvas.Gesture("212");
        var menu = canvas.Control.PopupMenuStrip;
        Assert.True(canvas.Ui(() => menu.Visible));
        var items = canvas.Ui(() => canvas.Control.CommandMenu.DropDownItems.Cast<ToolStripItem>().ToDictionary(i => i.Text));
        // The command submenu lists exactly the registered commands, one item per CommandMap key.
        Assert.Equal(canvas.Ui(() => CommandManager.Instance.CommandMap.Keys.OrderBy(k => k).ToArray()), items.Keys.OrderBy(k => k));

        canvas.Ui(() => items["View.Zoom"].PerformClick());
        canvas.Ui(() => items["Selected.Remove"].PerformClick());
        Assert.Empty(OfClass("Text"));
        // Closes the menu so it stays out of later tests that share the fixture.
        canvas.Ui(() => menu.Close());
    }
}
