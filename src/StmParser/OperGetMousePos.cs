namespace StmParser
{
    public partial class OperGetMousePos
    {
        /// <summary>
        /// Stores the cursor's position, as numbers, into the variables named x and y.
        /// </summary>
        internal unsafe void Calc(ExecutingContext ec)
        {
            var p = new MiscData.Point();
            GetCursorPos(&p);
            ec.SetVar(x, (double)p.X);
            ec.SetVar(y, (double)p.Y);
        }
    }
}
