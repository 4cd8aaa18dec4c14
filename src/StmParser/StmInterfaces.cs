using System.Collections.Generic;

namespace StmParser {
    /// <summary>
    /// Receives the text that an output statement prints
    /// </summary>
    public delegate void LogHandler(string text);

    public delegate void StoppedHandler();

    public delegate void SuspendedHandler();

    /// <summary>
    /// A statement that names other files or blocks; the loader opens the files its literals name
    /// </summary>
    public interface IFileRefStm {
        IEnumerable<ExprParser.OptExprBase> GetRefs();
    }

    /// <summary>
    /// A call: the block that starts after it is the return point
    /// </summary>
    public interface ICallOper {
        void SetNext(StmBlock n);
    }

    /// <summary>
    /// A jump: the statements after it, up to the next label, never run
    /// </summary>
    public interface IJumpOper {
    }

    public enum CallCompareKind { equ, less, more, less_equ, more_equ }

    public enum JumpCompareKind { equ, less, more, less_equ, more_equ }
}
