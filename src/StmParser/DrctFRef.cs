using System;
using System.Collections.Generic;
using System.Linq;

namespace StmParser
{
  public class DrctFRef : DrctStmBase, IFileRefStm
  {
    /// <summary>
    /// Names are kept raw; GetRefs wraps each one as a string literal without substitution.
    /// </summary>
    public string[] fns; // Имена файлов, векторная и динамическая подстановка на которых ещё не выполнена

    public DrctFRef(string[] par) : base()
    { fns = par; }

    protected internal DrctFRef() : base() { }

    public IEnumerable<ExprParser.OptExprBase> GetRefs()
    {
      // The sequence is lazy, so each enumeration creates new literal objects.
      return fns.Select(a => new ExprParser.OptSLiteralExpr(a) as ExprParser.OptExprBase);
    }
  }
}
