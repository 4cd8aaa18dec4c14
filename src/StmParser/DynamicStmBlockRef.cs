using System;
using System.IO;


namespace StmParser
{
    /// <summary>Исполняемая ссылка на имя блока, которое может быть вычислено заранее</summary>
    public class DynamicStmBlockRef : StmBlockRef
    {
        protected internal DynamicStmBlockRef() : base() { }

        internal InputSValue Source; // Строка подстановки имени файла

        internal DynamicStmBlockRef(InputSValue s) : base() { this.Source = s; }

        internal override Action<ExecutingContext> GetCalc()
        {
            // The substitution must run before GetBlock reads Source.res, which is why GetCalc
            // chains it first.
            return Source.GetCalc(); // Должна выполниться динамическая подстановка имени файла для итогового строчного значения
        }

        /// <summary>The expression that names the target, for the loader to follow</summary>
        internal ExprParser.OptExprBase Target => (Source as DInputSValue).ExprWrapper.GetMain();

        internal override StmBlock GetBlock(ExecutingContext ec)
        {
            StmBlock res = null;
            var fname = Source.res;

            // An empty name yields a null block, so the caller's next block becomes null rather
            // than raising an error.
            if (fname != "")
            {
                // A name starting with "#" is a label inside the current file, so it is appended
                // to that file's name; other names resolve relative to the current file's
                // directory.
                if (fname.StartsWith("#"))
                    fname = ec.curr.fname + fname;
                else
                    fname = Script.CombinePaths(Path.GetDirectoryName(ec.curr.fname), fname);

                // The lookup uses the fully built name, so the same label reached from files in
                // different directories can resolve to different blocks.
                if (!ec.Owner.StmBlocks.TryGetValue(new FileInfo(fname).FullName, out res))
                    throw new LabelNotFoundException(ec.Owner, fname);
            }

            return res;
        }
    }
}
