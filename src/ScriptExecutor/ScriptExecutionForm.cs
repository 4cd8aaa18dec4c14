using System;
using System.Threading;
using System.Runtime.InteropServices;
using static PABCSystem.PABCSystem;
using static StmParser_implementation______.StmParser_implementation______;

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
