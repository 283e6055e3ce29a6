/*
 * Drops files, URLs and text onto the shared Canvas, then checks what is added, moved, downloaded
 * or started. Drop points use the reset view, where screen 400,300 is document 0,0. DropServed and
 * SavedFile let the URL tests serve a picture from a local HTTP listener and then find the copy
 * the program stores beside the document.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BRADANIX.Core;
using Xunit;

[Collection("canvas")]
public class DropTests
{
    readonly Canvas canvas;

    public DropTests(Canvas canvas)
    {
        this.canvas = canvas;
    }

    [Fact]
    public void DroppedFilesBecomePicturesFolderViewersAndShortcutsStacked()
    {
        canvas.Reset();
        string picture = canvas.Picture("dropped.png", 20, 10);
        string folder = Directory.CreateDirectory(Path.Combine(canvas.Folder, "dropped folder")).FullName;
        string file = Path.Combine(canvas.Folder, "notes.txt");
        File.WriteAllText(file, "notes");
        // The mouse is moved away from the drop point so placement has to follow the drop point,
        // not the cursor.
        canvas.Move(50, 50);

        // Each kind of path gets its own element: a picture, a folder viewer for the folder, and a
        // shortcut for the plain file.
        canvas.Drop(new DataObject(DataFormats.FileDrop, new[] { picture, folder, file }), 410, 320);

        var added = canvas.Ui(() => canvas.Document.ObjectList.ToArray());
        Assert.Equal(new[] { "Picture", "FolderViewer", "Shortcut" }, added.Select(e => e.ClassName));
        Assert.Equal(new[] { picture, folder, file }, added.Select(e => e["Picture"] ?? e["Shortcut"]));
        Assert.Equal(new[] { "10", "10", "10" }, added.Select(e => e["x"]));
        // Elements stack down from the drop point's document y 20, each 8 below the one before.
        // The picture is 10 high, giving 38; the empty folder viewer is 32 high, giving 78.
        Assert.Equal(new[] { "20", "38", "78" }, added.Select(e => e["y"]));
        // A picture takes its width and height from the image, here 20 by 10.
        Assert.Equal(new[] { "20", "10" }, new[] { added[0]["w"], added[0]["h"] });
    }

    [Fact]
    public void FilesDroppedOnAShortcutMoveIntoItsFolderOrOpenWithItsProgram()
    {
        canvas.Reset();
        string folder = Directory.CreateDirectory(Path.Combine(canvas.Folder, "inbox")).FullName;
        string program = Path.Combine(canvas.Folder, "program.sh");
        string marker = Path.Combine(canvas.Folder, "arguments");
        // The script writes each argument on its own line, so a path with a space must arrive as
        // one argument.
        File.WriteAllText(program, "#!/bin/sh\nfor a in \"$@\"; do echo \"$a\" >> '" + marker + "'; done\n");
        System.Diagnostics.Process.Start("chmod", "+x '" + program + "'").WaitForExit();
        canvas.Add(Canvas.Element("Shortcut", "Folder", 0, 0, 256, 32, "Shortcut", folder));
        canvas.Add(Canvas.Element("Shortcut", "Program", 0, 100, 256, 32, "Shortcut", program));
        string moved = Path.Combine(canvas.Folder, "moved.txt");
        File.WriteAllText(moved, "moved");

        // Dropping on the folder shortcut at screen 410,310 moves the file into that folder.
        canvas.Drop(new DataObject(DataFormats.FileDrop, new[] { moved }), 410, 310);
        Assert.False(File.Exists(moved));
        Assert.Equal("moved", File.ReadAllText(Path.Combine(folder, "moved.txt")));

        // Dropping on the program shortcut runs it with the dropped paths as arguments. The script
        // runs as its own process, hence the polling.
        canvas.Drop(new DataObject(DataFormats.FileDrop, new[] { "/tmp/a b.txt", "/tmp/c.txt" }), 410, 410);
        for (int i = 0; i < 100 && (!File.Exists(marker) || File.ReadAllLines(marker).Length < 2); i++) Thread.Sleep(50);
        Assert.Equal(new[] { "/tmp/a b.txt", "/tmp/c.txt" }, File.ReadAllLines(marker));
        // Neither drop adds elements; only the two shortcuts remain.
        Assert.Equal(2, canvas.Ui(() => canvas.Document.ObjectList.Count));
    }

    /// <summary>
    /// Drops the http URL of a file served once from this machine, with no proxy.
    /// </summary>
    void DropServed(string file, int x, int y)
    {
        byte[] bytes = File.ReadAllBytes(file);
        int port = Canvas.FreePort();
        var server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // Answers exactly one request, with the file's bytes, on a background task.
        Task.Run(() =>
        {
            var context = server.GetContext();
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        });
        IWebProxy proxy = WebRequest.DefaultWebProxy;
        try
        {
            // With no proxy, the request goes straight to the listener.
            WebRequest.DefaultWebProxy = null;
            // The listener closes in finally right after Drop returns, so the download has to
            // complete within the drop.
            canvas.Drop(new DataObject(DataFormats.UnicodeText, "http://127.0.0.1:" + port + "/" + Path.GetFileName(file)), x, y);
        }
        finally
        {
            WebRequest.DefaultWebProxy = proxy;
            server.Close();
        }
    }

    string SavedFile(DocumentElement picture)
    {
        // Turns the $(DocumentImagePath) prefix into the Images folder under the test folder.
        return picture["Picture"].Replace("$(DocumentImagePath)", Path.Combine(canvas.Folder, "Images") + "/");
    }

    [Fact]
    public void DroppedImageUrlIsDownloadedAndOtherTextBecomesAText()
    {
        canvas.Reset();
        DropServed(canvas.Picture("served.png", 30, 15), 400, 300);
        // Text that isn't a URL becomes a Text element at the drop point, document 100,0.
        canvas.Drop(new DataObject(DataFormats.UnicodeText, "plain words"), 500, 300);

        var added = canvas.Ui(() => canvas.Document.ObjectList.ToArray());
        Assert.Equal(new[] { "Picture", "Text" }, added.Select(e => e.ClassName));
        Assert.StartsWith("$(DocumentImagePath)clipboard", added[0]["Picture"]);
        // The saved copy must have the served picture's size and its red first pixel.
        using (var bitmap = new Bitmap(SavedFile(added[0]))) Assert.Equal(new[] { 30, 15, Color.Red.ToArgb() }, new[] { bitmap.Width, bitmap.Height, bitmap.GetPixel(0, 0).ToArgb() });
        Assert.Equal(new[] { "30", "15" }, new[] { added[0]["w"], added[0]["h"] });
        Assert.Equal(new[] { "100", "0", "plain words" }, new[] { added[1]["x"], added[1]["y"], added[1]["Text"] });
    }

    [Fact]
    public void ImageUrlDroppedAfterTheDocumentIsReadBackGoesToANewFile()
    {
        canvas.Reset();
        DropServed(canvas.Picture("first.png", 30, 15), 400, 300);
        string firstSaved = SavedFile(canvas.Ui(() => canvas.Document.ObjectList.Single()));
        // Saving and reading the document back before the second drop checks that the program
        // doesn't reuse the first file's name afterwards.
        canvas.Ui(() => canvas.Document.Serialize(canvas.DocumentFile));

        canvas.Reset();
        canvas.Ui(() => canvas.Document.Deserialize(canvas.DocumentFile));
        DropServed(canvas.Picture("second.png", 40, 20), 400, 300);

        var pictures = canvas.Ui(() => canvas.Document.ObjectList.ToArray());
        Assert.Equal(2, pictures.Length);
        Assert.Equal(firstSaved, SavedFile(pictures[0]));
        // The second picture gets a new file, and the first file is left intact at 30 by 15.
        Assert.NotEqual(firstSaved, SavedFile(pictures[1]));
        using (var bitmap = new Bitmap(firstSaved)) Assert.Equal(new Size(30, 15), bitmap.Size);
    }
}
