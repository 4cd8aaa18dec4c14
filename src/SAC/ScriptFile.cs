using System.IO;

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
