using System;
using System.Threading;
using static PABCSystem.PABCSystem;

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
