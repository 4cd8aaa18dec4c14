using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using PABCSystem;
using static PABCSystem.PABCSystem;
using static StmParser_implementation______.StmParser_implementation______;


namespace StmParser_implementation______
{
public static class StmParser_implementation______
{
/// <summary>
/// Splits text at separator, except inside double quotes, which stay in the pieces. count is the
/// most pieces, the last keeping the rest of the text; -1 sets no limit. Empty pieces are kept.
/// </summary>
public static string[] SmartSplit(string text, char separator, int count)
{
  var res = new List<string>();
  var start = 0;
  var quoted = false;
  for (var i = 0; i < text.Length && res.Count + 1 != count; i++)
  {
    if (text[i] == '"')
      quoted = !quoted;
    else if (text[i] == separator && !quoted)
    {
      res.Add(text.Substring(start, i - start));
      start = i + 1;
    }
  }
  res.Add(text.Substring(start));
  return res.ToArray();
}
}

public class ScriptLoader
{
public StmParser.Script ScriptTarget;
public HashSet<string> LoadedFiles;
public void InitFields()
{
}
public ScriptLoader() => InitFields();
public void LoadScript(StmParser.StmBlock parent, string fileName)
{
  // A file whose full path is already in LoadedFiles is skipped, so repeated or circular references
  // load once, however they spell it;
  // LoadedFiles must be set before the first call.
  if (!LoadedFiles.Add(new FileInfo(fileName).FullName))
  {
    return ;
  }
  var fi = new FileInfo(fileName);
  if (!fi.Exists)
    throw new StmParser.RefFileNotFound(parent, fi.FullName);
  var fname = fi.FullName;
  var fs = fi.OpenRead();
  var text = new StreamReader(fs).ReadToEnd();
  // Carriage returns are stripped first so splitting on '\n' alone handles both CRLF and LF files
  // without a trailing '\r' on each line.
  text = PABCSystem_implementation______.PABCSystem_implementation______.Remove(text, new[] { "\r" });
  var lines = text.Split('\n');
  fs.Close();
  var b1 = new StmParser.StmBlock(this.ScriptTarget);
  var file_c = fname;
  
  var tmp_n = 0;
  var goto_f = false;
  foreach (var line in lines)
  {
    if (line != "")
    {
      var cmd = SmartSplit(line, ' ', 2)[0];
      if (cmd.StartsWith("#"))
      {
        if (cmd.Contains("%"))
          throw new StmParser.InvalidLabelCharactersException(b1, cmd, '%');
        // The block ends at a label line and is stored under the key of the label that opened it,
        // or under the bare file path for the first block.
        this.ScriptTarget.StmBlocks.Add(file_c, b1);
        b1.fname = fname;
        // After a jump the finished block gets no fall-through successor; otherwise it falls
        // through into the new labelled block.
        if (goto_f)
        {
          b1.Seal();
          b1 = new StmParser.StmBlock(this.ScriptTarget);
          goto_f = false;
        }
        else
        {
          b1.next = new StmParser.StmBlock(this.ScriptTarget);
          b1.Seal();
          b1 = b1.next;
        }
        // Label keys are the full path followed by the label text, so the same label in two files
        // maps to different keys.
        file_c = fname + cmd;
      }
      else if (cmd != "" && !goto_f)
      {
        StmParser.StmBase x1 = StmParser.StmBase.FromString(b1, cmd, SmartSplit(line, ' ', -1));
        b1.Statements.Add(x1);
        // A call ends the current block and the fresh block becomes the call's return target.
        if (x1 is StmParser.ICallOper)
        {
          this.ScriptTarget.StmBlocks.Add(file_c, b1);
          b1.fname = fname;
          b1.Seal();
          b1 = new StmParser.StmBlock(this.ScriptTarget);
          StmParser.ICallOper co = (StmParser.ICallOper)x1;
          co.SetNext(b1);
          // Return blocks get a generated key built from the path, "#%" and a counter; labels
          // containing '%' are rejected so they can never collide with these.
          file_c = fname + "#%" + tmp_n;
          tmp_n++;
        }
        else if (x1 is StmParser.IJumpOper)
        {
          goto_f = true;
        }
      }
    }
  }
  
  // The trailing block is always stored, even if empty, so a file ending in a label or call still
  // has the block others point to.
  b1.fname = fname;
  b1.Seal();
  this.ScriptTarget.StmBlocks.Add(file_c, b1);
}
static ScriptLoader()
{
}
}
}



namespace ScriptExecutor
{
public class ScriptContext
{
public string entry_point;
public ScriptExecutionForm Form;
public void EnsureEntryPoint()
{
  if (string.IsNullOrEmpty(entry_point)) entry_point = "";

}
public ScriptContext(string _entry_point)
{
  // This runs before the argument is assigned, so a null argument still leaves entry_point null.
  EnsureEntryPoint();
  this.entry_point = _entry_point;
}
protected internal ScriptContext() => EnsureEntryPoint();
static ScriptContext()
{
}
}
}


namespace ScriptExecutor
{
public class ScriptRunner
{
public ScriptContext Context;
public System.Windows.Forms.RichTextBox OutputBox;
public Func<byte, byte> NGetKeyState;
public void InitState()
{
}
public ScriptRunner() => InitState();
public void LogMessage(string message)
{
  MiscData.MiscData.Log(message);
}
public void RunScript()
{
  try
  {
    this.Context.Form.ScriptEngine.OutputSink += this.LogMessage;
    this.Context.Form.ScriptEngine.stoped += Halt;
    // The script thread suspends itself before executing, so the script starts paused until the
    // hotkey is pressed.
    this.Context.Form.ScriptThread.Suspend();
    this.Context.Form.ScriptEngine.Execute(this.Context.entry_point);
    ;
  }
  catch (Exception ee)
  {
    Writeln(ee);
    Readln();
    Halt();
  }
  ;
}
public void ShowSuspended()
{
  this.OutputBox.Invoke(new Action(() => this.OutputBox.Text = "Susp"));
}
public void MonitorPause()
{
  while (true)
  {
    try
    {
      // One pass is a full press and release cycle: wait for the key to go down, then up, then
      // toggle, so holding the key toggles only once.
      while (((this.NGetKeyState(this.Context.Form.pause_btm) & 0x80) == 0x0) && (this.Context.Form.ScriptThread.ThreadState & ThreadState.Suspended) == ThreadState.Suspended)
      {
        Sleep(1);
      }
      while (((this.NGetKeyState(this.Context.Form.pause_btm) & 0x80) == 0x80) && (this.Context.Form.ScriptThread.ThreadState & ThreadState.Suspended) == ThreadState.Suspended)
      {
        Sleep(1);
      }
      // The state is checked again because the script can suspend or resume itself between the
      // waits.
      if ((this.Context.Form.ScriptThread.ThreadState & ThreadState.Suspended) == ThreadState.Suspended) this.Context.Form.ScriptThread.Resume();
      this.OutputBox.Invoke(new Action(() => this.OutputBox.Text = "Resm"));
      while (((this.NGetKeyState(this.Context.Form.pause_btm) & 0x80) == 0x0) && (this.Context.Form.ScriptThread.ThreadState & ThreadState.Suspended) != ThreadState.Suspended)
      {
        Sleep(1);
      }
      while (((this.NGetKeyState(this.Context.Form.pause_btm) & 0x80) == 0x80) && (this.Context.Form.ScriptThread.ThreadState & ThreadState.Suspended) != ThreadState.Suspended)
      {
        Sleep(1);
      }
      if ((this.Context.Form.ScriptThread.ThreadState & ThreadState.Suspended) != ThreadState.Suspended) this.Context.Form.ScriptThread.Suspend();
      ShowSuspended();
    }
    catch (Exception ee)
    {
      Writeln(ee);
      Readln();
      Halt();
    }
  }
  ;
}
static ScriptRunner()
{
}
}
}



namespace ScriptExecutor
{
public class ScriptExecutionForm : System.Windows.Forms.Form
{
internal StmParser.Script ScriptEngine;
internal Thread ScriptThread;
internal Thread form_thr;
internal Thread pause_thr;
internal byte pause_btm;
[DllImport("User32.dll", CharSet = CharSet.Ansi)]
public static extern byte GetKeyState(
  byte nVirtKey
  );
public void InitPauseKey() => this.pause_btm = 192;
internal ScriptExecutionForm(string entry_point, bool debug)
{
  InitPauseKey();
  var env = new ScriptContext(entry_point);
  env.Form = this;
  try
  {
    var cw = new ScriptRunner();
    cw.Context = env;
    // Only the part before the first '#' names the script file; the full entry point, with label,
    // is passed to Execute later.
    this.ScriptEngine = new StmParser.Script(SmartSplit(cw.Context.entry_point, '#', 2)[0]);
    this.ScriptThread = new Thread(cw.RunScript);
    this.ScriptThread.Start();
    // Starts the script thread before the output box exists; that is fine only because RunScript
    // suspends before anything writes to it.
    this.form_thr = Thread.CurrentThread;
    cw.OutputBox = new System.Windows.Forms.RichTextBox();
    cw.Context.Form.Controls.Add(cw.OutputBox);
    cw.OutputBox.Text = "Susp";
    this.ScriptEngine.susp_called += cw.ShowSuspended;
    cw.NGetKeyState = new Func<byte, byte>(GetKeyState);
    this.pause_thr = new Thread(cw.MonitorPause);
    this.pause_thr.Start();
    // Blocks until the window closes, so the constructor returns only then.
    System.Windows.Forms.Application.Run(cw.Context.Form);
    ;
  }
  catch (Exception ee)
  {
    Writeln(ee);
    Readln();
    Halt();
  }
  ;
}
/// <summary>
/// Chains to the two-argument constructor with debug set to true.
/// </summary>
internal ScriptExecutionForm(string entry_point) : this(entry_point, true) => InitPauseKey();
protected internal StmParser.Script Engine
{
  get => ScriptEngine;
  set => ScriptEngine = value;
}
protected internal Thread ScriptThreadHandle
{
  get => ScriptThread;
  set => ScriptThread = value;
}
protected internal Thread FormThreadHandle
{
  get => form_thr;
  set => form_thr = value;
}
protected internal Thread PauseThreadHandle
{
  get => pause_thr;
  set => pause_thr = value;
}
protected internal ScriptExecutionForm() => InitPauseKey();
static ScriptExecutionForm()
{
}
}
}


namespace SAC
{
public class ScriptFile
{
internal string path;
internal string name;
public void EnsureStrings()
{
  if (string.IsNullOrEmpty(path)) path = "";
  if (string.IsNullOrEmpty(name)) name = "";

}
internal void Start()
{
  // Blocks until the script window closes, then ends the program.
  new ScriptExecutor.ScriptExecutionForm(this.path + @"\Main.sac");
  PABCSystem.PABCSystem.Halt();
}
internal ScriptFile(string fname)
{
  EnsureStrings();
  var fi = new FileInfo(fname);
  this.path = fi.FullName;
  this.name = fi.Name;
}
protected internal ScriptFile() => EnsureStrings();
static ScriptFile()
{
}
}
}


namespace SAC
{
public class ConsoleLine
{
public int CursorRow;
public void InitLine()
{
}
public void ClearLine()
{
  Console.SetCursorPosition(0, CursorRow);
  // Blanks from CursorRow to the bottom of the window; the -1 keeps the last cell empty so the
  // console does not scroll.
  Write(StringOfChar(' ', (Program.WH - CursorRow) * Program.WW - 1));
  Console.SetCursorPosition(0, CursorRow);
  ;
}
public ConsoleLine() => InitLine();
static ConsoleLine()
{
}
}
}


namespace SAC
{
public class NameMatcher
{
public string Query;
public void EnsureQuery()
{
  if (string.IsNullOrEmpty(Query)) Query = "";

}
public bool MatchScript(ScriptFile script)
{
  // Query is already lower-cased by the caller, so the match ignores case.
  return script.name.ToLower() == Query;
}
public bool MatchLib(Lib lib)
{
  return lib.name.ToLower() == Query;
}
public NameMatcher() => EnsureQuery();
static NameMatcher()
{
}
}
}


namespace SAC
{
public class Lib
{
internal string path;
internal string name;
internal Lib root;
internal List<Lib> SubLibs;
internal List<ScriptFile> Scripts;
public void InitCollections()
{
  if (string.IsNullOrEmpty(path)) path = "";
  if (string.IsNullOrEmpty(name)) name = "";
  SubLibs = new List<Lib>();
  Scripts = new List<ScriptFile>();
}
internal object AskUser()
{
  object a = default;
  var y = new ConsoleLine();
  Console.Clear();
  Writeln($"Lib \"{this.name}\"");
  
  if (this.root != null)
  {
    Writeln($"Root: \"{this.root.name}\"");
  }
  
  Write(StringOfChar('=', Program.WW));
  // Header height in rows: name line and separator, plus one when a root line is printed.
  y.CursorRow = this.root != null ? 3 : 2;
  var first = true;
  if (this.SubLibs.Count > 0)
  {
    Writeln("SubLibs:");
    // Ids are sub-libraries first, 0 to SubLibs.Count-1, followed by scripts, so a script's id is
    // its index plus SubLibs.Count.
    int i, to = this.SubLibs.Count - 1;
    for (i = 0; i <= to; i++)
    {
      Writeln($"{i} : {this.SubLibs[i].name}");
    }
    
    y.CursorRow = y.CursorRow + (1 + this.SubLibs.Count);
    first = false;
  }
  
  if (this.Scripts.Count > 0)
  {
    if (!first)
    {
      Write(StringOfChar('-', Program.WW));
    }
    
    Writeln("Scripts:");
    int i, to = this.Scripts.Count - 1;
    for (i = 0; i <= to; i++)
    {
      Writeln($"{i + this.SubLibs.Count} : {this.Scripts[i].name}");
    }
    
    // One row for the heading, one per script, and one more for the divider when a section came
    // before.
    y.CursorRow = y.CursorRow + (this.Scripts.Count + (!first ? 2 : 1));
    first = false;
  }
  
  if (this.root != null)
  {
    if (!first)
    {
      Write(StringOfChar('-', Program.WW));
    }
    
    Writeln($"-1/back : Go to root");
    y.CursorRow = y.CursorRow + (!first ? 2 : 1);
    first = false;
  }
  
  if (!first)
  {
    Write(StringOfChar('=', Program.WW));
    y.CursorRow = y.CursorRow + (1);
  }
  
  var reset = new Action(y.ClearLine);
  while (true)
  {
    var z = new NameMatcher();
    z.Query = ReadlnString("Enter name or id : ").ToLower();
    int n = 0;
    if (TryStrToInt(z.Query, ref n))
    {
      // -1 is accepted only as "back"; at the top level it yields a null root.
      if (n < -1 || n >= this.SubLibs.Count + this.Scripts.Count)
      {
        reset();
        Writeln($"id #{n} is out of posible range");
      }
      else
      {
        // The result is a Lib or a ScriptFile, or null for -1 at the top level; the caller must
        // tell them apart.
        if (n == -1) a = this.root; else if (n >= this.SubLibs.Count) a = this.Scripts[n - this.SubLibs.Count]; else a = this.SubLibs[n];
        break;;
      }
    }
    else
    {
      // "back" at the top level leaves a null, so the lookup then searches by name; a sub-library
      // named "back" is matched in that case.
      if (z.Query == "back") a = this.root;
      // When a sub-library and a script share a name, the sub-library wins.
      if (a == null) a = SubLibs.Where(z.MatchLib).FirstOrDefault();
      if (a == null) a = Scripts.Where(z.MatchScript).FirstOrDefault(); ;
      if (a == null)
      {
        reset();
        Writeln($"\"{z.Query}\" is not defined");
      }
      else
      {
        break;;
      }
    }
  }
  
  return a;
}
internal Lib([Optional, DefaultParameterValue("lib")] string dir, Lib root)
{
  InitCollections();
  this.path = dir;
  this.name = Path.GetFileName(dir);
  this.root = root;
  foreach (string sdir in Directory.EnumerateDirectories(dir)){
    // A folder with a Main.sac file is a script; any other folder is scanned recursively as a
    // sub-library.
    if (File.Exists(sdir + @"\Main.sac")) this.Scripts.Add(new ScriptFile(sdir)); else this.SubLibs.Add(new Lib(sdir, this));
  }
  // The lists are trimmed to their final size because they do not grow after the scan.
  this.SubLibs.Capacity = this.SubLibs.Count;
  this.Scripts.Capacity = this.Scripts.Count;
}
internal string DisplayName
{
  get => name;
  set => name = value;
}
internal Lib ParentLib
{
  get => root;
  set => root = value;
}
internal List<Lib> SubLibList
{
  get => SubLibs;
  set => SubLibs = value;
}
internal List<ScriptFile> ScriptList
{
  get => Scripts;
  set => Scripts = value;
}
static Lib()
{
}
}
}
