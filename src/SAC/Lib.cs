using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using static PABCSystem.PABCSystem;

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
