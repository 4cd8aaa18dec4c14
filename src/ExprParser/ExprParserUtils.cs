/*
 * Defines the errors raised while an expression is parsed, converted and calculated, all derived
 * from ExprCompilingException. Each public constructor hands the base a sender and a message, and
 * the base prefixes the message with "Expression error in {sender}: ". The base also copies any
 * named key/value pairs into ExtraInfo, so a caller can read a position, count or name without
 * parsing the message. Parser errors pass the expression text as sender and a 1-based position,
 * while later errors pass the node or other object involved.
 */
using PABCSystem;
using System.Collections.Generic;
using System.Numerics;

namespace ExprParser
{
    public class CanNotMltNegStringException : ExprCompilingException
    {
        
        /// <summary>
        /// Builds no message and leaves Sender unset; the base still creates an empty ExtraInfo.
        /// </summary>
        protected internal CanNotMltNegStringException()
        {
            
        }
        
        /// <summary>
        /// The count is a BigInteger, so it is reported exactly even beyond the int range, and it
        /// is also stored in ExtraInfo under "count".
        /// </summary>
        public CanNotMltNegStringException(object Sender, BigInteger count) : base(Sender, $"a text cannot be repeated {count} times", new KeyValuePair<string, object>("count", count)) { }
    }
    
    public class ExpectedNumValueException : ExprCompilingException
    {
        
        protected internal ExpectedNumValueException()
        {
            
        }
        
        public ExpectedNumValueException(object Sender) : base(Sender, "a number was expected") { }
    }
    
    public class CannotConvertToIntException : ExprCompilingException
    {
        
        protected internal CannotConvertToIntException()
        {
            
        }
        
        /// <summary>
        /// The offending value is shown with its ToString and kept unchanged in ExtraInfo under
        /// "value".
        /// </summary>
        public CannotConvertToIntException(object Sender, object value) : base(Sender, $"{value} is not a whole number in the range of int", new KeyValuePair<string, object>("value", value)) { }
    }

    /// <summary>
    /// Base of the errors met while parsing, converting or evaluating an expression.
    /// </summary>
    public abstract class ExprCompilingException : System.Exception
    {
        /// <summary>
        /// The object named in the message; parser errors store the whole expression text here.
        /// </summary>
        public object Sender;
        /// <summary>
        /// Keyed details given to the constructor, such as "pos", "count" or "name".
        /// </summary>
        public Dictionary<string, object> ExtraInfo;
        
        public ExprCompilingException(object Sender, string text, params KeyValuePair<string, object>[] d) : base(string.Format("Expression error in {0}: ", Sender) + text)
        {
            ExtraInfo = new Dictionary<string, object>();
            this.Sender = Sender;
            // The indexer is used, so a repeated key keeps its last value instead of throwing as
            // Add would.
            foreach (var kv in d)
                ExtraInfo[kv.Key] = kv.Value;
        }
        
        protected internal ExprCompilingException()
        {
            // Created here as well, so ExtraInfo is not null even when no message was built.
            ExtraInfo = new Dictionary<string, object>();
        }
    }
    
    public class EmptyExprException : ExprCompilingException
    {
        public EmptyExprException(string text, int pos) : base(text, $"empty operand at position {pos}", new KeyValuePair<string, object>("pos", pos)) { }
    }
    
    public class InvalidCharException : ExprCompilingException
    {
        /// <summary>
        /// pos is 1-based, so the character is text[pos - 1]; for text "a$b" and pos 2 the message
        /// reads "invalid character '$' at position 2".
        /// </summary>
        public InvalidCharException(string text, int pos) : base(text, $"invalid character '{text[pos - 1]}' at position {pos}", new KeyValuePair<string, object>("pos", pos)) { }
    }
    
    public class ReadingOutOfRangeException : ExprCompilingException
    {
        public ReadingOutOfRangeException(string text, int pos) : base(text, $"unclosed quote or bracket, reading went on to position {pos}", new KeyValuePair<string, object>("pos", pos)) { }
    }
    
    public class CannotCalcLoadedExpr : ExprCompilingException
    {
        /// <summary>
        /// Sender is null, and string.Format renders null as empty text, so the prefix reads
        /// "Expression error in : ".
        /// </summary>
        public CannotCalcLoadedExpr() : base(null, "a parsed expression must be converted before it is calculated") { }
    }
    
    public class UnexpectedNegativePow : ExprCompilingException
    {
        public UnexpectedNegativePow(PowExpr e) : base(e, "a power cannot have negative items") { }
    }
    
    public class UnknownFunctionNameException : ExprCompilingException
    {
        public UnknownFunctionNameException(FuncExpr e, string name) : base(e, $"unknown function {name}", new KeyValuePair<string, object>("name", name)) { }
    }
    
    public class UnexpectedExprTypeException : ExprCompilingException
    {
        public UnexpectedExprTypeException(Expr e, System.Type t) : base(e, $"unexpected expression type {t}", new KeyValuePair<string, object>("type", t)) { }
    }
    
    public class InvalidFuncParamTypesException : ExprCompilingException
    {
        /// <summary>
        /// got may be null and is then written as "null"; only the argument index goes into
        /// ExtraInfo.
        /// </summary>
        public InvalidFuncParamTypesException(object Sender, string name, int index, System.Type expected, System.Type got) : base(Sender, $"argument {index} of {name} must be {expected}, not {got?.ToString() ?? "null"}", new KeyValuePair<string, object>("index", index)) { }
    }
    
    public class InvalidFuncParamCountException : ExprCompilingException
    {
        public InvalidFuncParamCountException(object Sender, string name, int expected, int got) : base(Sender, $"{name} takes {expected} arguments, not {got}", new KeyValuePair<string, object>("count", got)) { }
    }
    
    public class CannotMltALotStringsException : ExprCompilingException
    {
        /// <summary>
        /// Each item is written with its ToString and joined with " and "; nothing is added to
        /// ExtraInfo.
        /// </summary>
        public CannotMltALotStringsException(object Sender, IEnumerable<object> strings) : base(Sender, $"only one text can be multiplied, not {string.Join(" and ", strings)}") { }
        
        /// <summary>
        /// The array is cast to IEnumerable&lt;object&gt; so this call binds to the other
        /// constructor rather than to itself.
        /// </summary>
        public CannotMltALotStringsException(object Sender, params object[] strings) : this(Sender, (IEnumerable<object>)strings) { }
    }
    
    public class CannotDivStringExprException : ExprCompilingException
    {
        /// <summary>
        /// Both factor lists are written with their ToString and joined with "*", giving a message
        /// such as [a*b] / [c].
        /// </summary>
        public CannotDivStringExprException(object Sender, IEnumerable<OptExprBase> Positive, IEnumerable<OptExprBase> Negative) : base(Sender, $"a text cannot be divided: [{string.Join("*", Positive)}] / [{string.Join("*", Negative)}]") { }
    }
    
    public class TooBigStringException : ExprCompilingException
    {
        public TooBigStringException(object Sender, BigInteger length) : base(Sender, $"a text of {length} characters is too long", new KeyValuePair<string, object>("length", length)) { }
    }
    
    public class CannotSubStringExprException : ExprCompilingException
    {
        /// <summary>
        /// The subtracted terms are joined with "+" inside the brackets.
        /// </summary>
        public CannotSubStringExprException(object Sender, IEnumerable<OptExprBase> Negative) : base(Sender, $"a text cannot be subtracted from, nor subtract [{string.Join("+", Negative)}]") { }
    }
}
