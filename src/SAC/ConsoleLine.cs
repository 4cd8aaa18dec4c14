using System;
using static PABCSystem.PABCSystem;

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
