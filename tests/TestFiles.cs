using System.Collections.Generic;
using System.IO;

/// <summary>
/// Writes files into a new temporary folder.
/// </summary>
static class TestFiles
{
    public static string Folder(params string[] nameAndText)
    {
        var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        for (var i = 0; i < nameAndText.Length; i += 2)
        {
            var path = Path.Combine(dir, nameAndText[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, nameAndText[i + 1]);
        }
        return dir;
    }

    /// <summary>
    /// Loads main.sac of a new folder holding the files, runs it and returns what it printed.
    /// </summary>
    public static List<string> Run(params string[] nameAndText)
    {
        var main = Path.Combine(Folder(nameAndText), "main.sac");
        var output = new List<string>();
        var script = new StmParser.Script(main);
        script.OutputSink += output.Add;
        script.Execute(main);
        return output;
    }
}
