using System;
using System.IO;
using StmParser;
using Xunit;
using static StmParser_implementation______.StmParser_implementation______;

public class ScriptTests
{
    [Fact]
    public void LoadsAScriptSetAndRunsIt()
    {
        var output = TestFiles.Run(
            "main.sac", string.Join("\n",
                "!fref=dyn.sac", "n=0", "#loop", "n=n+1", "output \"n=\"+n", "jumpif n < 3 \"#loop\" \"#next\"",
                "#next", "call \"sub\\helper.sac\"", "output \"back\"", "t=\"dyn.sac\"", "call t", "sleep 10", "random r",
                "callif r < 1 \"#yes\" \"#no\"", "output \"end\"", "return",
                "#yes", "output \"yes\"", "return", "#no", "output \"no\"", "return"),
            "sub/helper.sac", "output \"in helper\"\r\ncall \"..\\common.sac#hello\"\r\n",
            "common.sac", "output \"top\"\nreturn\n#hello\noutput \"hello\"\nreturn",
            "dyn.sac", "output \"dyn\"");
        Assert.Equal(new[] { "n=1", "n=2", "n=3", "in helper", "hello", "back", "dyn", "yes", "end" }, output);
    }

    [Fact]
    public void LoaderFollowsReferencesOfReferencedFilesAndSkipsOwnLabels()
    {
        var dir = TestFiles.Folder(
            "main.sac", "jump \"a.sac\"\noutput \"skipped\"\n#x\njump \"#x\"",
            "a.sac", "call \"sub\\b.sac#l\"",
            "sub/b.sac", "#l\njumpif 1 = 2 \"..\\c.sac\" \"#l\"",
            "c.sac", "output \"c\"", "d.sac", "output \"d\"");
        var script = new Script(Path.Combine(dir, "main.sac"));
        Assert.True(script.StmBlocks.ContainsKey(Path.Combine(dir, "c.sac")));
        Assert.True(script.StmBlocks.ContainsKey(Path.Combine(dir, "sub", "b.sac#l")));
        Assert.DoesNotContain(script.StmBlocks.Values, b => b.Statements.Exists(s => s is OperOutput) && b.fname.EndsWith("main.sac"));
        // A file is loaded once, whichever way its path is spelled.
        var loader = new StmParser_implementation______.ScriptLoader { ScriptTarget = script, LoadedFiles = new System.Collections.Generic.HashSet<string>() };
        loader.LoadScript(null, Path.Combine(dir, "d.sac"));
        loader.LoadScript(null, Path.Combine(dir, "sub", "..", "d.sac"));
    }

    [Fact]
    public void ComparisonsAreNumericForNumbersAndTextualOtherwise()
    {
        var output = TestFiles.Run("main.sac", string.Join("\n",
            "callif \"b\" > \"a\" \"#t\" \"#f\"", "callif 10 > 9 \"#t\" \"#f\"", "callif \"10\" > \"9\" \"#t\" \"#f\"",
            "callif 2 <= 2 \"#t\" \"#f\"", "callif 3 >= 4 \"#t\" \"#f\"", "callif 1 = 1 \"#t\" \"#f\"", "callif 1 <> 1 \"#t\" \"#f\"",
            "return", "#t", "output \"t\"", "return", "#f", "output \"f\"", "return"));
        Assert.Equal(new[] { "t", "t", "f", "t", "f", "t", "f" }, output);
    }

    [Fact]
    public void SleepRandomAndCallEndTheirLineOnly()
    {
        Assert.Equal(new[] { "1", "2", "3" }, TestFiles.Run("main.sac",
            "sleep 1\noutput \"1\"\nrandom r\noutput \"2\"\ncall \"#e\"\noutput \"3\"\nreturn\n#e\n#f\nreturn"));
    }

    [Theory]
    [InlineData("call \"gone.sac\"", typeof(RefFileNotFound))]
    [InlineData("#a%b", typeof(InvalidLabelCharactersException))]
    [InlineData("jump \"#nowhere\"", typeof(LabelNotFoundException))]
    [InlineData("bogus 1", typeof(UndefinedOperNameException))]
    [InlineData("!nope=1", typeof(UndefinedDirectiveNameException))]
    [InlineData("call", typeof(InsufficientOperParamCount))]
    [InlineData("#a\ncall \"#a\"", typeof(RecursionTooBig))]
    [InlineData("sleep 0-1", typeof(InvalidSleepLengthException))]
    public void ScriptErrorsRaiseTheirException(string text, Type exception)
    {
        var e = Assert.ThrowsAny<FileCompilingException>(() => TestFiles.Run("main.sac", text));
        Assert.IsType(exception, e);
    }

    [Fact]
    public void SmartSplitKeepsQuotedSeparatorsAndEmptyPieces()
    {
        Assert.Equal(new[] { "output", "\"a b\"+c", "", "d" }, SmartSplit("output \"a b\"+c  d", ' ', -1));
        Assert.Equal(new[] { "x", "\"=\"+y=z" }, SmartSplit("x=\"=\"+y=z", '=', 2));
    }
}
