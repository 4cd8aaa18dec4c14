using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Numerics;
using System.IO;
using PABCSystem;


namespace StmParser
{
    public class OperKey : OperStmBase
    {
        public InputNValue KeyCode;
        public InputNValue IsDown;

        [DllImport("User32.dll")]
        public static extern void keybd_event(
              byte bVk,
              byte bScan,
              uint dwFlags,
              uint dwExtraInfo
            );

        public OperKey(StmBlock sb, string[] par) : base()
        {
            if (par.Length < 3) throw new InsufficientOperParamCount(Owner, 3, par);

            KeyCode = new DInputNValue(par[1], sb);
            IsDown = new DInputNValue(par[2], sb);
        }

        protected internal OperKey() : base() { }

        internal void Calc(ExecutingContext ec)
        {
            var kk = NumToInt(this.KeyCode.res);
            // Virtual key codes must fit in one byte and zero is rejected, so only 1 through 254
            // reach the cast.
            if (kk < 1 || kk > 254) throw new InvalidKeyCodeException(Owner, kk);

            // A nonzero IsDown sends a press, and zero sends flag 2, the key-up flag of
            // keybd_event, as OperMouse does with IsPressed.
            keybd_event((byte)kk, 0,
                  NumToInt(IsDown.res)!=0 ? 0u : 2u, 0);
        }

        public override Action<ExecutingContext> GetCalc()
        {
            // Both inputs are evaluated before Calc so their res fields hold current values when
            // the key event is sent.
            return KeyCode.GetCalc() + IsDown.GetCalc() + Calc;
        }
    }


    public class OperKeyDown : OperStmBase
    {
        public InputNValue KeyCode;

        [DllImport("User32.dll")]
        public static extern void keybd_event(
              byte bVk,
              byte bScan,
              uint dwFlags,
              uint dwExtraInfo
            );
        public OperKeyDown(StmBlock sb, string[] par) : base()
        {
            if (par.Length < 2) throw new InsufficientOperParamCount(Owner, 2, par);

            KeyCode = new DInputNValue(par[1], sb);
        }

        protected internal OperKeyDown() : base() { }

        internal void Calc(ExecutingContext ec)
        {
            var kk = NumToInt(this.KeyCode.res);
            if (kk < 1 || kk > 254) throw new InvalidKeyCodeException(Owner, kk);
            keybd_event((byte)kk, 0, 0, 0);
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return KeyCode.GetCalc() + Calc;
        }
    }


    public class OperKeyUp : OperStmBase
    {
        public InputNValue KeyCode;

        [DllImport("User32.dll")]
        public static extern void keybd_event(
              byte bVk,
              byte bScan,
              uint dwFlags,
              uint dwExtraInfo
            );
        public OperKeyUp(StmBlock sb, string[] par) : base()
        {
            if (par.Length < 2) throw new InsufficientOperParamCount(Owner, 2, par);

            KeyCode = new DInputNValue(par[1], sb);
        }

        protected internal OperKeyUp() : base() { }

        internal void Calc(ExecutingContext ec)
        {
            var kk = NumToInt(this.KeyCode.res);
            if (kk < 1 || kk > 254) throw new InvalidKeyCodeException(Owner, kk);
            // Flag 2 is the key-up flag, so this releases the key; OperKeyDown passes 0 for the
            // matching press.
            keybd_event((byte)kk, 0, 2u, 0);
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return KeyCode.GetCalc() + Calc;
        }
    }

    public class OperMouse : OperStmBase
    {
        public InputNValue Button;
        public InputNValue IsPressed;

        [DllImport("User32.dll")]
        public static extern void mouse_event(
              uint dwFlags, // motion and click options
              uint dx, // horizontal position or change
              uint dy, // vertical position or change
              uint dwData, // wheel movement
              uint dwExtraInfo // application-defined information
        );
        public OperMouse(StmBlock sb, string[] par) : base()
        {
            if (par.Length < 3) throw new InsufficientOperParamCount(Owner, 3, par);

            Button = new DInputNValue(par[1], sb);
            IsPressed = new DInputNValue(par[2], sb);
        }

        protected internal OperMouse() : base() { }

        internal void Calc(ExecutingContext ec)
        {
            var kk = NumToInt(this.Button.res);
            // Button numbers map to mouse_event flag pairs: 1 left, 2 right, 4 middle, 5 and 6
            // extra buttons; 3 and any other value raise an error.
            switch (kk)
            {
                // In this statement a nonzero second value presses and zero releases, as in
                // OperKey.
                case 1: mouse_event(NumToInt(IsPressed.res) != 0 ? 0x2u : 0x4u, 0, 0, 0, 0); break;
                case 2: mouse_event(NumToInt(IsPressed.res) != 0 ? 0x8u : 0x10u, 0, 0, 0, 0); break;
                case 4: mouse_event(NumToInt(IsPressed.res) != 0 ? 0x20u : 0x40u, 0, 0, 0, 0); break;
                case 5: mouse_event(NumToInt(IsPressed.res) != 0 ? 0x80u : 0x100u, 0, 0, 0, 0); break;
                case 6: mouse_event(NumToInt(IsPressed.res) != 0 ? 0x200u : 0x400u, 0, 0, 0, 0); break;
                default: throw new InvalidMouseKeyCodeException(Owner, kk);
            }
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return Button.GetCalc() + IsPressed.GetCalc() + Calc;
        }
    }

    public class OperMouseDown : OperStmBase
    {
        public InputNValue Button;

        [DllImport("User32.dll")]
        public static extern void mouse_event(
              uint dwFlags, // motion and click options
              uint dx, // horizontal position or change
              uint dy, // vertical position or change
              uint dwData, // wheel movement
              uint dwExtraInfo // application-defined information
        );

        public OperMouseDown(StmBlock sb, string[] par) : base()
        {
            if (par.Length < 2) throw new InsufficientOperParamCount(Owner, 2, par);

            Button = new DInputNValue(par[1], sb);
        }

        protected internal OperMouseDown() : base() { }

        internal void Calc(ExecutingContext ec)
        {
            var kk = NumToInt(this.Button.res);
            switch (kk)
            {
                // Each flag here is the press half of the pair that OperMouseUp releases with the
                // next higher bit.
                case 1: mouse_event(0x2u, 0, 0, 0, 0); break;
                case 2: mouse_event(0x8u, 0, 0, 0, 0); break;
                case 4: mouse_event(0x20u, 0, 0, 0, 0); break;
                case 5: mouse_event(0x80u, 0, 0, 0, 0); break;
                case 6: mouse_event(0x200u, 0, 0, 0, 0); break;
                default: throw new InvalidMouseKeyCodeException(Owner, kk);
            }

        }

        public override Action<ExecutingContext> GetCalc()
        {
            return Button.GetCalc() + Calc;
        }
    }

    public class OperMouseUp : OperStmBase
    {
        public InputNValue Button;

        [DllImport("User32.dll")]
        public static extern void mouse_event(
              uint dwFlags, // motion and click options
              uint dx, // horizontal position or change
              uint dy, // vertical position or change
              uint dwData, // wheel movement
              uint dwExtraInfo // application-defined information
        );

        public OperMouseUp(StmBlock sb, string[] par) : base()
        {
            if (par.Length < 2) throw new InsufficientOperParamCount(Owner, 2, par);

            Button = new DInputNValue(par[1], sb);
        }

        protected internal OperMouseUp() : base() { }

        internal void Calc(ExecutingContext ec)
        {
            var kk = NumToInt(this.Button.res);
            switch (kk)
            {
                // Each release flag is twice the press flag used by OperMouseDown for the same
                // button, for example 0x2 and 0x4 for button 1.
                case 1: mouse_event(0x4u, 0, 0, 0, 0); break;
                case 2: mouse_event(0x10u, 0, 0, 0, 0); break;
                case 4: mouse_event(0x40u, 0, 0, 0, 0); break;
                case 5: mouse_event(0x100u, 0, 0, 0, 0); break;
                case 6: mouse_event(0x400u, 0, 0, 0, 0); break;
                default: throw new InvalidMouseKeyCodeException(Owner, kk);
            }

        }

        public override Action<ExecutingContext> GetCalc()
        {
            return Button.GetCalc() + Calc;
        }
    }

    public class OperMousePos : OperStmBase
    {
        public InputNValue x, y;

        [DllImport("User32.dll")]
        public static extern void SetCursorPos(int x, int y);

        public OperMousePos(StmBlock sb, string[] par) : base()
        {
            if (par.Length < 3) throw new InsufficientOperParamCount(Owner, 3, par);

            x = new DInputNValue(par[1], sb);
            y = new DInputNValue(par[2], sb);
        }

        protected internal OperMousePos() : base() { }

        internal void Calc(ExecutingContext ec)
        {
            // Coordinates go straight to SetCursorPos with no range check, so values off screen
            // are left to the system.
            SetCursorPos(NumToInt(x.res), NumToInt(y.res));
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return x.GetCalc() + y.GetCalc() + Calc;
        }
    }

    public class OperGetKey : OperStmBase
    {
        public InputNValue KeyCode;
        public string vname; // имя переменной-результата

        [DllImport("User32.dll")]
        public static extern byte GetKeyState(
                byte nVirtKey   // virtual-key code
        );

        public OperGetKey(StmBlock sb, string[] par) : base()
        {
            if (vname == null) vname = "";

            if (par.Length < 3) throw new InsufficientOperParamCount(Owner, 3, par);

            KeyCode = new DInputNValue(par[1], sb);
            vname = par[2];
        }

        protected internal OperGetKey() : base()
        {
            if (vname == null) vname = "";
        }

        internal void Calc(ExecutingContext ec)
        {
            var kk = NumToInt(this.KeyCode.res);
            if (kk < 1 || kk > 254) throw new InvalidKeyCodeException(Owner, kk);

            // The high bit of the state reports whether the key is held now; the result variable
            // gets 1.0 or 0.0.
            var is_down = (GetKeyState((byte)kk) & 0x80) == 0x80;

            ec.SetVar(vname, is_down ? 1.0 : 0.0);
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return KeyCode.GetCalc() + Calc;
        }
    }

    public class OperGetKeyTrigger : OperStmBase
    {
        public InputNValue KeyCode;
        public string vname; // имя переменной-результата

        [DllImport("User32.dll")]
        public static extern byte GetKeyState(
                byte nVirtKey   // virtual-key code
        );

        public OperGetKeyTrigger(StmBlock sb, string[] par) : base()
        {
            if (vname == null) vname = "";

            if (par.Length < 3) throw new InsufficientOperParamCount(Owner, 3, par);

            KeyCode = new DInputNValue(par[1], sb);
            vname = par[2];
        }

        protected internal OperGetKeyTrigger() : base()
        {
            if (vname == null) vname = "";
        }

        internal void Calc(ExecutingContext ec)
        {
            var kk = NumToInt(this.KeyCode.res);
            if (kk < 1 || kk > 254) throw new InvalidKeyCodeException(Owner, kk);

            // The low bit is the toggle state, such as Caps Lock being on, not whether the key is
            // held.
            var is_down = (GetKeyState((byte)kk) & 0x1) == 0x1;

            ec.SetVar(vname, is_down ? 1.0 : 0.0);
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return KeyCode.GetCalc() + Calc;
        }
    }

    public partial class OperGetMousePos : OperStmBase
    {
        public string x, y; // имя переменной-результата

        [DllImport("User32.dll")]
        public static unsafe extern void GetCursorPos(MiscData.Point* p);

        public OperGetMousePos(StmBlock sb, string[] par) : base()
        {
            if (x == null) x = "";
            if (y == null) y = "";

            if (par.Length < 3) throw new InsufficientOperParamCount(Owner, 3, par);

            x = par[1];
            y = par[2];
        }

        protected internal OperGetMousePos() : base()
        {
            if (x == null) x = "";
            if (y == null) y = "";
        }

        public override Action<ExecutingContext> GetCalc()
        {
            // Calc is declared in another part of this partial class; no input values need
            // evaluating first.
            return Calc;
        }
    }

    public class OperCall : OperStmBase, ICallOper, IFileRefStm
    {
        public StmBlockRef CalledBlock;
        public StmBlock next;

        public OperCall(StmBlock sb, string[] par) : base()
        {
            if (par.Length < 2) throw new InsufficientOperParamCount(Owner, 2, par);

            CalledBlock = new DynamicStmBlockRef(new DInputSValue(par[1], sb));
        }

        public void SetNext(StmBlock n)
        {
            next = n;
        }

        public System.Collections.Generic.IEnumerable<ExprParser.OptExprBase> GetRefs()
        {
            yield return ((DynamicStmBlockRef)CalledBlock).Target;
        }

        protected internal OperCall() : base() { }

        internal void Calc(ExecutingContext ec)
        {
            // The return point is pushed before the target is resolved, so a missing label throws
            // with the call frame already pushed.
            ec.Push(next);

            // Setting curr.next redirects execution to the called block once the current one
            // finishes.
            ec.curr.next = CalledBlock.GetBlock(ec);
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return CalledBlock.GetCalc() + Calc;
        }

    }

    public class OperCallIf : OperStmBase, ICallOper, IFileRefStm
    {
        public StmBlockRef CalledBlock1;
        public StmBlockRef CalledBlock2;

        public ExprParser.OptExprWrapper LeftExpr, RightExpr;
        public CallCompareKind compr;

        public const CallCompareKind
          equ = CallCompareKind.equ,
          less = CallCompareKind.less,
          more = CallCompareKind.more,
          less_equ = CallCompareKind.less_equ,
          more_equ = CallCompareKind.more_equ;

        public StmBlock next;

        /// <summary>
        /// The comparisons in the order of CallCompareKind and JumpCompareKind; any other text
        /// gives -1, which compares as false.
        /// </summary>
        internal static readonly string[] CompareOps = { "=", "<", ">", "<=", ">=" };

        public OperCallIf(StmBlock sb, string[] par) : base()
        {
            // callif <left> <op> <right> <target if true> <target if false>
            if (par.Length < 6) throw new InsufficientOperParamCount(Owner, 6, par);

            LeftExpr = ExprParser.OptExprWrapper.FromExpr(ExprParser.Expr.FromString(par[1]), sb.NumVarNames, sb.StrVarNames, null);
            compr = (CallCompareKind)Array.IndexOf(CompareOps, par[2]);
            RightExpr = ExprParser.OptExprWrapper.FromExpr(ExprParser.Expr.FromString(par[3]), sb.NumVarNames, sb.StrVarNames, null);

            CalledBlock1 = new DynamicStmBlockRef(new DInputSValue(par[4], sb));
            CalledBlock2 = new DynamicStmBlockRef(new DInputSValue(par[5], sb));
        }

        public void SetNext(StmBlock n)
        {
            next = n;
        }

        public System.Collections.Generic.IEnumerable<ExprParser.OptExprBase> GetRefs()
        {
            yield return ((DynamicStmBlockRef)CalledBlock1).Target;
            yield return ((DynamicStmBlockRef)CalledBlock2).Target;
        }

        protected internal OperCallIf() : base() { }

        internal bool comp_obj(object o1, object o2)
        {
            bool result;
            // Numbers compare numerically only when both sides are double; otherwise both sides
            // are compared as strings, so 10 against "9" compares as text and is less.
            if (o1 is double && o2 is double)
                switch (compr)
                {
                    case CallCompareKind.equ: result = ((double)o1 == (double)o2); break;
                    case CallCompareKind.less: result = ((double)o1 < (double)o2); break;
                    case CallCompareKind.more: result = ((double)o1 > (double)o2); break;
                    case CallCompareKind.less_equ: result = ((double)o1 <= (double)o2); break;
                    case CallCompareKind.more_equ: result = ((double)o1 >= (double)o2); break;
                    // An unknown comparison kind always counts as false, selecting the second
                    // block.
                    default: result = false; break;
                }
            else
                switch (compr)
                {
                    case CallCompareKind.equ: result = (ObjToStr(o1) == ObjToStr(o2)); break;
                    // string.Compare here is culture sensitive, so ordering of text depends on the
                    // current culture.
                    case CallCompareKind.less: result = string.Compare(ObjToStr(o1), ObjToStr(o2)) < 0; break;
                    case CallCompareKind.more: result = string.Compare(ObjToStr(o1), ObjToStr(o2)) > 0; break;
                    case CallCompareKind.less_equ: result = string.Compare(ObjToStr(o1), ObjToStr(o2)) <= 0; break;
                    case CallCompareKind.more_equ: result = string.Compare(ObjToStr(o1), ObjToStr(o2)) >= 0; break;
                    default: result = false; break;
                }

            return result;
        }

        internal void Calc(ExecutingContext ec)
        {
            ec.Push(next);

            // Both sides are evaluated on every execution, even when the chosen block would not
            // need them.
            var o1 = LeftExpr.Calc(ec.NumVars, ec.StrVars);
            var o2 = RightExpr.Calc(ec.NumVars, ec.StrVars);

            // Only the chosen target is resolved, so a missing label in the other branch raises no
            // error on this run.
            ec.curr.next = comp_obj(o1, o2) ? CalledBlock1.GetBlock(ec) : CalledBlock2.GetBlock(ec);
        }

        public override Action<ExecutingContext> GetCalc()
        {
            // Both target names are substituted before Calc, even though only one is used.
            return CalledBlock1.GetCalc() + CalledBlock2.GetCalc() + Calc;
        }
    }

    public class OperJump : OperStmBase, IJumpOper, IFileRefStm
    {
        public StmBlockRef CalledBlock;

        public OperJump(StmBlock sb, string[] par) : base()
        {
            if (par.Length < 2) throw new InsufficientOperParamCount(Owner, 2, par);
            CalledBlock = new DynamicStmBlockRef(new DInputSValue(par[1], sb));
        }

        public System.Collections.Generic.IEnumerable<ExprParser.OptExprBase> GetRefs()
        {
            yield return ((DynamicStmBlockRef)CalledBlock).Target;
        }

        protected internal OperJump() : base() { }

        internal void Calc(ExecutingContext ec)
        {
            // A jump pushes nothing, so a later return goes back to the caller of the enclosing
            // call, not here.
            ec.curr.next = CalledBlock.GetBlock(ec);
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return CalledBlock.GetCalc() + Calc;
        }
    }

    public class OperJumpIf : OperStmBase, IJumpOper, IFileRefStm
    {
        public StmBlockRef CalledBlock1;
        public StmBlockRef CalledBlock2;

        public ExprParser.OptExprWrapper LeftExpr, RightExpr;
        public JumpCompareKind compr;

        public const JumpCompareKind
          equ = JumpCompareKind.equ,
          less = JumpCompareKind.less,
          more = JumpCompareKind.more,
          less_equ = JumpCompareKind.less_equ,
          more_equ = JumpCompareKind.more_equ;

        public OperJumpIf(StmBlock sb, string[] par) : base()
        {
            // jumpif <left> <op> <right> <target if true> <target if false>, as callif
            if (par.Length < 6) throw new InsufficientOperParamCount(Owner, 6, par);

            LeftExpr = ExprParser.OptExprWrapper.FromExpr(ExprParser.Expr.FromString(par[1]), sb.NumVarNames, sb.StrVarNames, null);
            compr = (JumpCompareKind)Array.IndexOf(OperCallIf.CompareOps, par[2]);
            RightExpr = ExprParser.OptExprWrapper.FromExpr(ExprParser.Expr.FromString(par[3]), sb.NumVarNames, sb.StrVarNames, null);
            CalledBlock1 = new DynamicStmBlockRef(new DInputSValue(par[4], sb));
            CalledBlock2 = new DynamicStmBlockRef(new DInputSValue(par[5], sb));
        }

        public System.Collections.Generic.IEnumerable<ExprParser.OptExprBase> GetRefs()
        {
            yield return ((DynamicStmBlockRef)CalledBlock1).Target;
            yield return ((DynamicStmBlockRef)CalledBlock2).Target;
        }

        protected internal OperJumpIf() : base() { }

        internal bool comp_obj(object o1, object o2)
        {
            bool result;
            if (o1 is double && o2 is double)
                switch (compr)
                {
                    case JumpCompareKind.equ: result = ((double)o1 == (double)o2); break;
                    case JumpCompareKind.less: result = ((double)o1 < (double)o2); break;
                    case JumpCompareKind.more: result = ((double)o1 > (double)o2); break;
                    case JumpCompareKind.less_equ: result = ((double)o1 <= (double)o2); break;
                    case JumpCompareKind.more_equ: result = ((double)o1 >= (double)o2); break;
                    default: result = false; break;
                }
            else
                switch (compr)
                {
                    case JumpCompareKind.equ: result = (ObjToStr(o1) == ObjToStr(o2)); break;
                    case JumpCompareKind.less: result = string.Compare(ObjToStr(o1), ObjToStr(o2)) < 0; break;
                    case JumpCompareKind.more: result = string.Compare(ObjToStr(o1), ObjToStr(o2)) > 0; break;
                    case JumpCompareKind.less_equ: result = string.Compare(ObjToStr(o1), ObjToStr(o2)) <= 0; break;
                    case JumpCompareKind.more_equ: result = string.Compare(ObjToStr(o1), ObjToStr(o2)) >= 0; break;
                    default: result = false; break;
                }

            return result;
        }

        internal void Calc(ExecutingContext ec)
        {
            var o1 = LeftExpr.Calc(ec.NumVars, ec.StrVars);
            var o2 = RightExpr.Calc(ec.NumVars, ec.StrVars);

            // Same selection as in OperCallIf but without pushing a return point.
            ec.curr.next = comp_obj(o1, o2) ? CalledBlock1.GetBlock(ec) : CalledBlock2.GetBlock(ec);
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return CalledBlock1.GetCalc() + CalledBlock2.GetCalc() + Calc;
        }
    }
    public class OperSusp : OperStmBase
    {
        public OperSusp() : base() { }

        public override Action<ExecutingContext> GetCalc()
        {
            return ec =>
            {
                // The callback runs before the thread suspends, so it sees the script still live.
                if (ec.Owner.susp_called != null) ec.Owner.susp_called();

                // Execution stops here until another thread resumes this one.
                Thread.CurrentThread.Suspend();
            };
        }
    }

    // Возврат - оператор перехода, определяющий, куда следующим будет выполнятся блок
    public class OperReturn : OperStmBase, IJumpOper
    {
        public OperReturn() : base() { }

        public override Action<ExecutingContext> GetCalc()
        {
            // A null action leaves the return handling to the executor rather than to a
            // calculation step.
            return null;
        }
    }

    public class OperHalt : OperStmBase
    {
        public OperHalt() : base() { }

        public override Action<ExecutingContext> GetCalc()
        {
            return a =>
            {
                // Halt ends the whole program, not only this script.
                PABCSystem.PABCSystem.Halt();
            };
        }
    }

    public class OperSleep : OperStmBase
    {
        public InputNValue Duration;

        public OperSleep(StmBlock sb, string[] par) : base()
        {
            if (par.Length < 2) throw new InsufficientOperParamCount(Owner, 2, par);
            Duration = new DInputNValue(par[1], sb);
        }

        protected internal OperSleep() : base() { }

        internal void Calc(ExecutingContext ec)
        {
            var nv = Duration.res;
            // NaN and infinity cannot become a BigInteger, so they are rejected with their own
            // error first.
            if (double.IsNaN(nv) || double.IsInfinity(nv)) throw new ExprParser.CannotConvertToIntException(Duration, nv);
            // The BigInteger conversion truncates toward zero, so 2.9 sleeps 2 milliseconds and
            // -0.5 becomes 0 and is allowed.
            var x = new BigInteger(nv);
            // The range check on the BigInteger prevents an overflow in the int cast below.
            if (x < 0 || x > int.MaxValue) throw new InvalidSleepLengthException(ec.Owner, x);
            PABCSystem.PABCSystem.Sleep((int)x);
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return Duration.GetCalc() + Calc;
        }
    }

    public class OperRandom : OperStmBase
    {
        public string vname; // имя переменной

        public OperRandom(StmBlock sb, string[] par) : base()
        {
            if (vname == null) vname = "";

            if (par.Length < 2) throw new InsufficientOperParamCount(Owner, 2, par);
            vname = par[1];
        }

        protected internal OperRandom() : base()
        {
            if (vname == null) vname = "";
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return ec =>
            {
                // The variable gets a fresh random double on each execution; no input needs
                // evaluating.
                ec.SetVar(vname, PABCSystem.PABCSystem.Random());
            };
        }
    }

    public class OperOutput : OperStmBase
    {
        public InputSValue OutputValue;

        public OperOutput(StmBlock sb, string[] par) : base()
        {
            if (par.Length < 2) throw new InsufficientOperParamCount(Owner, 2, par);
            OutputValue = new DInputSValue(par[1], sb);
        }

        protected internal OperOutput() : base() { }

        internal void Calc(ExecutingContext ec)
        {
            var o = ec.Owner.OutputSink;
            // With no sink attached, the text is computed and then dropped.
            if (o != null) 
                o(OutputValue.res);
        }

        public override Action<ExecutingContext> GetCalc()
        {
            return OutputValue.GetCalc() + Calc;
        }
    }
}
