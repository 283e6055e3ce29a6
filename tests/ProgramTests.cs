/*
 * Starts NodeGraph.exe under mono on a temporary document holding one Text, then drives its window
 * with xdotool and reads what it reports on stderr. The constructor waits for the SetParent line
 * and activates the window before any test runs. Dispose kills the process if it is still running
 * and deletes the folder. xUnit builds a new instance for every test, so each test starts a fresh
 * program.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BRADANIX.Core;
using Xunit;

/// <summary>
/// The built program run as its users run it, under this test's X display and window manager:
/// the desktop-shell stand-in prints on stderr what the form asks of the shell.
/// </summary>
public sealed class ProgramTests : IDisposable
{
    /// <summary>
    /// A fresh folder per instance keeps each run's document and backups apart.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "nodegraph-program-" + Guid.NewGuid().ToString("N"));
    readonly string documentFile;
    readonly List<string> errors = new List<string>();
    readonly Process program;

    public ProgramTests()
    {
        Directory.CreateDirectory(folder);
        documentFile = Path.Combine(folder, "worldmemory.xml");
        var document = new Document();
        document.Add(Canvas.Element("Text", "Kept", 0, 0, 100, 30, "Text", "kept"));
        document.Serialize(documentFile);

        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NodeGraph.exe") + "\" \"" + documentFile + "\"")
        {
            UseShellExecute = false,
            RedirectStandardError = true,
        };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        program = Process.Start(start);
        // Lines arrive on another thread, so the list is locked for every add and read.
        program.ErrorDataReceived += (s, e) => { lock (errors) { if (e.Data != null) errors.Add(e.Data); } };
        program.BeginErrorReadLine();
        // The form reports SetParent only once it has started, so waiting for that line keeps keys
        // from being sent before the window exists.
        WaitForError(line => line.StartsWith("SetParent("));
        Xdotool("search --sync --onlyvisible --pid " + program.Id + " . windowactivate --sync");
    }

    public void Dispose()
    {
        if (!program.HasExited) program.Kill();
        Directory.Delete(folder, true);
    }

    void WaitForError(Func<string, bool> line)
    {
        // Polls for up to 600 × 50 ms, 30 seconds, then fails, showing everything printed so far.
        for (int i = 0; i < 600; i++)
        {
            lock (errors) { if (errors.Any(line)) return; }
            Thread.Sleep(50);
        }
        lock (errors) Assert.Fail("not printed; stderr was:\n" + string.Join("\n", errors));
    }

    static void Xdotool(string arguments)
    {
        var xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false });
        // Fails if xdotool takes more than 30 seconds; the pause afterwards gives the program time
        // to handle the input.
        Assert.True(xdotool.WaitForExit(30000), "xdotool " + arguments);
        Thread.Sleep(500);
    }

    [Fact]
    public void StartPutsTheCanvasUnderTheDesktopIconViewAndStaysOpen()
    {
        lock (errors) Assert.Matches(@"^SetParent\(hWndChild=0x[0-9a-f]+, hWndNewParent=0x10020\)$", errors.First(line => line.StartsWith("SetParent(")));
        Thread.Sleep(1000);
        Assert.False(program.HasExited);
    }

    [Fact]
    public void CloseAsksAndOkSavesTheDocumentKeepingTheOldFile()
    {
        string old = File.ReadAllText(documentFile);
        Xdotool("key alt+F4");
        // Escape dismisses the close prompt, so the program keeps running.
        Xdotool("key Escape");
        Assert.False(program.HasExited);

        Xdotool("key alt+F4");
        // Return confirms the prompt: the document is saved, the previous file is kept as a
        // backup, and the program exits.
        Xdotool("key Return");
        Assert.True(program.WaitForExit(20000));
        string kept = Directory.GetFiles(folder, "worldmemory.xml.*").Single(f => f != documentFile);
        Assert.Equal(old, File.ReadAllText(kept));
        var saved = new Document();
        saved.Deserialize(documentFile);
        Assert.Equal("kept", saved.ObjectList.Single()["Text"]);
    }

    [Fact]
    public void RightClickPostsTheDesktopContextMenuToTheIconList()
    {
        Xdotool("mousemove 300 200 click 3");
        // lParam packs the click point with y in the high 16 bits and x in the low, 200 << 16 |
        // 300.
        WaitForError(line => line == "PostMessage(hWnd=0x10030, Msg=123, wParam=0, lParam=" + (200 << 16 | 300) + ")");
    }
}
