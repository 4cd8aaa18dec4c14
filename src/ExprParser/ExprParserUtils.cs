using PABCSystem;

namespace ExprParser
{
    /// <summary>
    /// Raised while compiling an expression when a string would be multiplied by a negative amount.
    /// </summary>
    public class CanNotMltNegStringException : ExprCompilingException
    {
        
        protected internal CanNotMltNegStringException()
        {
            
        }
    }
    
    /// <summary>
    /// Raised while compiling an expression when a numeric value is required at that point.
    /// </summary>
    public class ExpectedNumValueException : ExprCompilingException
    {
        
        protected internal ExpectedNumValueException()
        {
            
        }
    }
    
    /// <summary>
    /// Raised while compiling an expression when a value cannot be turned into an integer.
    /// </summary>
    public class CannotConvertToIntException : ExprCompilingException
    {
        
        protected internal CannotConvertToIntException()
        {
            
        }
    }
}
