using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using StmParser;
using Xunit;

/// <summary>
/// These need an X display in DISPLAY, on which the User32 stand-in acts.
/// </summary>
public class ProgramTests
{
    static void PressPauseKey()
    {
        OperKey.keybd_event(192, 0, 0, 0);
        Thread.Sleep(300);
        OperKey.keybd_event(192, 0, 2, 0);
    }

    [Fact]
    public void BrowsesTheLibraryAndRunsTheChosenScriptOnThePauseKey()
    {
        var dir = TestFiles.Folder(
            "lib/Demo/Main.sac", "mousepos 100 50\ngetmousepos x y\noutput x+\",\"+y\nkey 65 1\ngetkey 65 k\noutput k\nkey 65 0\ngetkey 65 k\noutput k",
            "lib/Tools/Other/Main.sac", "output \"other\"");
        var psi = new ProcessStartInfo("mono", "\"" + typeof(SAC.Program).Assembly.Location + "\"")
        {
            WorkingDirectory = dir, UseShellExecute = false,
            RedirectStandardInput = true, RedirectStandardOutput = true,
        };
        var output = new StringBuilder();
        using (var p = Process.Start(psi))
        {
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            p.BeginOutputReadLine();
            p.StandardInput.WriteLine("tools\nback\n7\nnothing\ndemo");
            for (var i = 0; i < 10 && !p.WaitForExit(2000); i++)
                PressPauseKey();
            Assert.True(p.HasExited, output.ToString());
        }
        var text = output.ToString();
        Assert.Contains("0 : Tools", text);
        Assert.Contains("1 : Demo", text);
        Assert.Contains("Lib \"Tools\"", text);
        Assert.Contains("id #7 is out of posible range", text);
        Assert.Contains("\"nothing\" is not defined", text);
        Assert.EndsWith("100,50\n1\n0\n", text.Replace("\r", ""));
    }

    [Theory]
    [InlineData("key 0 1", typeof(InvalidKeyCodeException))]
    [InlineData("keydown 255", typeof(InvalidKeyCodeException))]
    [InlineData("getkey 300 k", typeof(InvalidKeyCodeException))]
    [InlineData("mouse 3 1", typeof(InvalidMouseKeyCodeException))]
    [InlineData("mouseup 7", typeof(InvalidMouseKeyCodeException))]
    public void InvalidKeysAndButtonsRaiseTheirException(string text, Type exception)
    {
        Assert.Throws(exception, () => TestFiles.Run("main.sac", text));
    }

    [Fact]
    public void GetKeyAndGetMousePosReadTheDisplay()
    {
        Assert.Equal(new[] { "30,40", "1", "0", "1", "0" }, TestFiles.Run("main.sac", string.Join("\n",
            "mousepos 30 40", "getmousepos x y", "output x+\",\"+y",
            "keydown 66", "getkey 66 k", "output k", "keyup 66", "getkey 66 k", "output k",
            "mousedown 1", "getkey 1 k", "output k", "mouseup 1", "getkey 1 k", "output k")));
    }
}
