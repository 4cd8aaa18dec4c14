using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.IO;
using PABCSystem;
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
