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
