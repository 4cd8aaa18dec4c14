/*
 * Holds two expression trees: the parsed tree of Expr nodes built from text by FromString, and the
 * optimised tree of OptExprBase nodes, each of which keeps its value in a res field. FromString
 * scans a 1-based character range, cuts it at top-level operators into coordinates, and passes
 * them to ParseOrderedOps or GetSimpleExpr. A parsed Expr cannot be calculated itself. Optimised
 * nodes share virtual steps for fixing variables, flattening (Openup) and folding constants
 * (Optimize); by default each step returns the node unchanged. GetCalc chains delegates that
 * refresh every res from the leaves upward, so the root's res holds the value once the chain has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PABCSystem;
using System.Globalization;

namespace ExprParser
{
    /// <summary>
    /// Base of the parsed tree: the nodes hold structure only, and Calc always throws
    /// CannotCalcLoadedExpr.
    /// </summary>
    public abstract class Expr : IExpr
    {
        
        public Expr()
        {
            
        }
        
        /// <summary>
        /// Parses the inclusive 1-based range i1..i2 of text. The first character sets the sign of
        /// the first operand: a leading '+' or '-' is consumed, and a quote is jumped past to its
        /// closing quote. Letters, digits, '_' and brackets start the operand in place, and any
        /// other character throws InvalidCharException.
        /// </summary>
        public static Expr FromString(string text, int i1, int i2)
        {
            var counter = new ExprParser_implementation______.CoordCounter(i1);
            var tracker = new ExprParser_implementation______.CoordTracker();
            tracker.Counter = counter;
            tracker.Coords = new List<ExprParser_implementation______.ExprCoord>();
            
            
            // A start past i2 means there is no operand at all, so EmptyExprException reports that
            // position.
            if (tracker.Counter.Value > i2)
            throw new EmptyExprException(text, tracker.Counter.Value);
            switch (text[tracker.Counter.Value - 1])
            {
                case '+':
                    tracker.curr.Operation = ExprParser_implementation______.ArithOp.none;
                    tracker.Counter.Value = tracker.Counter.Value + 1;
                    tracker.curr.StartIndex = tracker.Counter.Value;
                    break;
                case '-':
                    tracker.curr.Operation = ExprParser_implementation______.ArithOp.minus;
                    tracker.Counter.Value = tracker.Counter.Value + 1;
                    tracker.curr.StartIndex = tracker.Counter.Value;
                    break;
                case '"':
                    tracker.curr.Operation = ExprParser_implementation______.ArithOp.none;
                    tracker.curr.StartIndex = tracker.Counter.Value;
                    // The operand starts at the opening quote, and scanning resumes after the
                    // closing quote, so operator characters inside the text are not split on.
                    tracker.Counter.Value = ExprParser_implementation______.ExprParser_implementation______.FindNext(text, tracker.Counter.Value + 1, '"') + 1;
                    break;
                default:
                    if (PABCSystem_implementation______.PABCSystem_implementation______.IsDigit(text[tracker.Counter.Value - 1]) ||
                        PABCSystem_implementation______.PABCSystem_implementation______.IsLetter(text[tracker.Counter.Value - 1]) ||
                        (text[tracker.Counter.Value - 1] == '_') ||
                        (text[tracker.Counter.Value - 1] == '(') ||
                        (text[tracker.Counter.Value - 1] == ')'))
                        {
                        tracker.curr.Operation = ExprParser_implementation______.ArithOp.none;
                        tracker.curr.StartIndex = tracker.Counter.Value;
                    }
                    else
                    throw new InvalidCharException(text, tracker.Counter.Value);
                    break;
            }
            // Each top-level operator character found below is handed through this delegate to
            // tracker.AddCoord together with its ArithOp.
            var PlusFinisher = new ExprParser_implementation______.OpAccumulator(tracker.AddCoord);
            while (true)
            {
                // The scan must stop exactly at i2 + 1. A larger value can only come from a jump
                // over a quote or bracket that went beyond i2, and it is reported as
                // ReadingOutOfRangeException.
                if (tracker.Counter.Value == i2 + 1)
                break;
                else
                if (tracker.Counter.Value > i2 + 1)
                throw new ReadingOutOfRangeException(text, tracker.Counter.Value);
                switch (text[tracker.Counter.Value - 1])
                {
                    case '+':
                        PlusFinisher(ExprParser_implementation______.ArithOp.plus);
                        break;
                    case '-':
                        PlusFinisher(ExprParser_implementation______.ArithOp.minus);
                        break;
                    case '*':
                        PlusFinisher(ExprParser_implementation______.ArithOp.mlt);
                        break;
                    case '/':
                        PlusFinisher(ExprParser_implementation______.ArithOp.divide);
                        break;
                    
                    case '^':
                        PlusFinisher(ExprParser_implementation______.ArithOp.pow);
                        break;
                    

                    
                    // Quoted text and bracketed groups are jumped over whole, so a '+' or '*'
                    // inside them stays part of one operand.
                    case '"':
                        tracker.Counter.Value = ExprParser_implementation______.ExprParser_implementation______.FindNext(text, tracker.Counter.Value + 1, '"') + 1;
                        break;
                    case '(':
                        tracker.Counter.Value = ExprParser_implementation______.ExprParser_implementation______.FindNext(text, tracker.Counter.Value + 1, ')') + 1;
                        break;
                    default:
                        tracker.Counter.Value = tracker.Counter.Value + 1;
                        break;
                }
            }
            // The last operand has no operator after it to close it, so it is ended at i2 and
            // added here.
            tracker.curr.EndIndex = i2;
            tracker.Coords.Add(tracker.curr);
            // More than one coordinate means operators were found, and ParseOrderedOps combines
            // them. A single operand with a leading '-' is wrapped in a PlusExpr with only a
            // Negative term, so "-x" prints as (+[]-[x]).
            if (tracker.Coords.Count > 1)
            return ExprParser_implementation______.ExprParser_implementation______.ParseOrderedOps(text, tracker.Coords);
            else
            if (tracker.Coords[0].Operation == ExprParser_implementation______.ArithOp.minus)
            {
                var plus = new PlusExpr();
                plus.Negative.Add(ExprParser_implementation______.ExprParser_implementation______.GetSimpleExpr(text, tracker.Coords[0]));
                return plus;
            }
            else
            return ExprParser_implementation______.ExprParser_implementation______.GetSimpleExpr(text, tracker.Coords[0]);
        }
        
        /// <summary>
        /// Covers the whole text as the range 1..text.Length; an empty string gives the range 1..0.
        /// </summary>
        public static Expr FromString(string text)
        {
            return Expr.FromString(text, 1, text.Length);
        }
        
        public object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars)
        {
            throw new CannotCalcLoadedExpr();
        }
    }
    
    /// <summary>
    /// Numeric literal of the parsed tree; ToString uses interpolation, so the output follows the
    /// current culture.
    /// </summary>
    public class NLiteralExpr : Expr
    {
        internal double val;
        
        internal NLiteralExpr(double val)
        {
            this.val = val;
        }
        
        protected internal NLiteralExpr()
        {
            
        }
        
        public override string ToString()
        {
            return $"{this.val}";
        }
    }
    
    public class SLiteralExpr : Expr
    {
        /// <summary>
        /// Defaults to empty text, so a node built without a value prints as "".
        /// </summary>
        internal string val = "";
        
        internal SLiteralExpr(string val)
        {
            this.val = val;
        }
        
        protected internal SLiteralExpr()
        {
            
        }
        
        public override string ToString()
        {
            return $"\"{this.val}\"";
        }
    }
    
    /// <summary>
    /// Two operand lists whose meaning depends on the subclass: PlusExpr adds Positive and
    /// subtracts Negative, MltExpr multiplies and divides, and PowExpr keeps its base and exponents
    /// in Positive.
    /// </summary>
    public abstract class ComplexExpr : Expr
    {
        internal List<Expr> Positive;

        internal List<Expr> Negative;

        
        public ComplexExpr()
        {
            this.Positive = new List<Expr>();

            this.Negative = new List<Expr>();

            
        }
    }
    
    public class PlusExpr : ComplexExpr
    {
        
        public PlusExpr() : base()
        {
            
        }
        
        public override string ToString()
        {
            return $"(+[{PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString<Expr>(this.Positive, "+")}]-[{PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString<Expr>(this.Negative, "+")}])";
        }
    }
    
    public class MltExpr : ComplexExpr
    {
        
        public MltExpr() : base()
        {
            
        }
        
        public override string ToString()
        {
            return $"(*[{PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString<Expr>(this.Positive, "*")}]/[{PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString<Expr>(this.Negative, "*")}])";
        }
    }
    
    public class PowExpr : ComplexExpr
    {
        
        public PowExpr() : base()
        {
            
        }
        
        public override string ToString()
        {
            // The first Positive item is the base and the rest are the exponents: Positive [a, b,
            // c] prints "PowExpr(a^[b,c])". Enumerable.First throws when Positive is empty.
            return $"PowExpr({Enumerable.First(this.Positive)}^[{PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString<Expr>(this.Positive.Skip(1), ",")}])";
        }
    }
    
    public class FuncExpr : Expr
    {
        internal string name = "";
        /// <summary>
        /// One parsed tree per argument text.
        /// </summary>
        internal Expr[] Arguments;
        
        internal FuncExpr(string name, string[] par)
        {
            this.name = name;
            // Each argument string is parsed on its own with FromString, so its positions start
            // from 1 again.
            this.Arguments = PABCSystem_implementation______.PABCSystem_implementation______.ConvertAll<string, Expr>(par, a => Expr.FromString(a));
        }
        
        protected internal FuncExpr()
        {
            
        }
        
        public override string ToString()
        {
            return $"{this.name}({PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString<Expr>(this.Arguments, ",")})";
        }
    }
    
    public class VarExpr : Expr
    {
        internal string name = "";
        
        internal VarExpr(string name)
        {
            this.name = name;
        }
        
        protected internal VarExpr()
        {
            
        }
        
        public override string ToString()
        {
            return $"{this.name}";
        }
    }
    
    /// <summary>
    /// Base of the optimised tree. Every virtual step returns this, an empty list or null by
    /// default, so a leaf only overrides the steps it needs.
    /// </summary>
    public abstract class OptExprBase : IOptExpr
    {
        
        /// <summary>
        /// A new NumberFormatInfo is culture-independent, so numbers print with '.' as decimal
        /// separator whatever the current culture is.
        /// </summary>
        protected internal static NumberFormatInfo nfi;
        
        public abstract object GetRes();
        
        public abstract Type GetResType();

        
        public OptExprBase()
        {
            
        }
        
        /// <summary>
        /// Wraps o as the single argument of OptFunc_DeflyNum; a null ifnot passes no
        /// FallbackActionHolder.
        /// </summary>
        public static OptExprBase AsDefinitelyNumExpr(OptExprBase o, Action ifnot)
        {
            return new ExprParser_implementation______.OptFunc_DeflyNum(new [] {o}, ifnot == null ? null :
                        new ExprParser_implementation______.FallbackActionHolder(ifnot));
        }
        
        /// <summary>
        /// Wraps o as the single argument of OptFunc_Str.
        /// </summary>
        public static OptExprBase AsStrExpr(OptExprBase o)
        {
            return new ExprParser_implementation______.OptFunc_Str(new [] {o});
        }
        
        internal Type DebugType
        {
            get
            {
                return this.GetType();
            }
        }
        
        /// <summary>
        /// A node without variables reports none.
        /// </summary>
        public virtual IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
        {
            return new string[0];
        }
        
        public virtual IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            return this;
        }
        
        public virtual IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
        {
            return this;
        }
        
        public virtual IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            return this;
        }
        
        public virtual IOptExpr Openup()
        {
            return this;
        }
        
        public virtual IOptExpr Optimize()
        {
            return this;
        }
        
        /// <summary>
        /// A node with nothing to recompute returns null; adding null to a delegate with += leaves
        /// the chain unchanged, so callers may combine these results freely.
        /// </summary>
        public virtual Action GetCalc()
        {
            return null;
        }
        
        static OptExprBase()
        {
            nfi = new NumberFormatInfo();
        }
    }
    
    /// <summary>
    /// Numeric node whose value lives in the double field res; GetRes returns it boxed.
    /// </summary>
    public abstract class OptNExprBase : OptExprBase
    {
        public double res;
        
        public OptNExprBase()
        {
            
        }
        
        public override object GetRes()
        {
            return this.res;
        }
        
        public override Type GetResType()
        {
            return typeof(double);
        }
    }
    
    public abstract class OptSExprBase : OptExprBase
    {
        public string res;
        
        public OptSExprBase()
        {
            // No initializer sets res, so it starts as empty text instead of null.
            if (res == null)
            res = "";
        }
        
        public override object GetRes()
        {
            return this.res;
        }
        
        public override Type GetResType()
        {
            return typeof(string);
        }
    }
    
    public abstract class OptOExprBase : OptExprBase
    {
        public object res;
        
        public OptOExprBase()
        {
            
        }
        
        public override object GetRes()
        {
            return this.res;
        }
        
        public override Type GetResType()
        {
            return typeof(object);
        }
    }
    
    
    
    public class OptNLiteralExpr: OptNExprBase, IOptLiteralExpr
    {
        
        public OptNLiteralExpr(double val)
        {
            this.res = val;
        }
        
        protected internal OptNLiteralExpr()
        {
            
        }
        
        public override string ToString()
        {
            // Uses nfi, so 1.5 prints as "1.5" even under a culture that writes "1,5".
            return $"{this.res.ToString(nfi)}";
        }
    }
    
    
    public class OptSLiteralExpr: OptSExprBase, IOptLiteralExpr
    {
        
        public OptSLiteralExpr(string val)
        {
            this.res = val;
        }
        
        protected internal OptSLiteralExpr()
        {
            
        }
        
        public override string ToString()
        {
            // Text of 100 characters or more is cut to its first 100 and followed by "..." and the
            // full length: a 150-character text ends with ...[150], and one of exactly 100 takes
            // this form too.
            return this.res.Length >= 100 ? $"\"{this.res.Substring(0, 100)}...\"[{this.res.Length}]" : $"\"{this.res}\"";
        }
    }
    
    
    public class OptNullLiteralExpr: OptOExprBase, IOptLiteralExpr
    {
        
        public OptNullLiteralExpr()
        {
            res = null;
        }
        
        public override string ToString()
        {
            return $"null";
        }
    }
    
    /// <summary>
    /// Holds the three name arrays, so GetVarNames can be passed as a method group to SelectMany.
    /// </summary>
    public class VarNameContext
    {
        public string[] numVarNames;
        public string[] strVarNames;
        public string[] objVarNames;
        
        public VarNameContext(string[] _nn, string[] _ns, string[] _no)
        {
            this.numVarNames = _nn;
            this.strVarNames = _ns;
            this.objVarNames = _no;
        }
        
        protected internal VarNameContext()
        {
            
        }
        
        /// <summary>
        /// Forwards to a.GetVarNames with the stored arrays.
        /// </summary>
        public IEnumerable<string> GetPositiveVarNames(OptNExprBase a)
        {
            return a.GetVarNames(this.numVarNames, this.strVarNames, this.objVarNames);
        }
        
        /// <summary>
        /// Forwards to a.GetVarNames with the same stored arrays as GetPositiveVarNames.
        /// </summary>
        public IEnumerable<string> GetNegativeVarNames(OptNExprBase a)
        {
            return a.GetVarNames(this.numVarNames, this.strVarNames, this.objVarNames);
        }
    }
    
    /// <summary>
    /// Holds the value and name arrays, so FixVarExpr can be passed as a single-argument delegate
    /// to TransformAllSubExprs.
    /// </summary>
    public class VarFixer
    {
        public double[] numValues;
        public string[] strValues;
        public object[] objValues;
        public string[] numVarNames;
        public string[] strVarNames;
        public string[] objVarNames;
        
        public VarFixer(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
        {
            this.numValues = _sn;
            this.strValues = _ss;
            this.objValues = _so;
            this.numVarNames = _nn;
            this.strVarNames = _ns;
            this.objVarNames = _no;
        }
        
        protected internal VarFixer()
        {
            
        }
        
        public IOptExpr FixVarExpr(IOptExpr a)
        {
            return a.FixVarExprs(this.numValues, this.strValues, this.objValues, this.numVarNames, this.strVarNames, this.objVarNames);
        }
    }
    
    /// <summary>
    /// Holds the name arrays, so UnFixVarExpr can be passed as a delegate.
    /// </summary>
    public class VarUnfixer
    {
        public string[] numVarNames;
        public string[] strVarNames;
        public string[] objVarNames;
        
        public VarUnfixer(string[] _nn, string[] _ns, string[] _no)
        {
            this.numVarNames = _nn;
            this.strVarNames = _ns;
            this.objVarNames = _no;
        }
        
        protected internal VarUnfixer()
        {
            
        }
        
        public IOptExpr UnFixVarExpr(IOptExpr a)
        {
            return a.UnFixVarExprs(this.numVarNames, this.strVarNames, this.objVarNames);
        }
    }
    
    /// <summary>
    /// Holds the value and name arrays, so FinalFixVarExpr can be passed as a delegate.
    /// </summary>
    public class FinalVarFixer
    {
        public double[] numValues;
        public string[] strValues;
        public object[] objValues;
        public string[] numVarNames;
        public string[] strVarNames;
        public string[] objVarNames;
        
        public FinalVarFixer(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
        {
            this.numValues = _sn;
            this.strValues = _ss;
            this.objValues = _so;
            this.numVarNames = _nn;
            this.strVarNames = _ns;
            this.objVarNames = _no;
        }
        
        protected internal FinalVarFixer()
        {
            
        }
        
        public IOptExpr FinalFixVarExpr(IOptExpr a)
        {
            return a.FinalFixVarExprs(this.numValues, this.strValues, this.objValues, this.numVarNames, this.strVarNames, this.objVarNames);
        }
    }
    
    /// <summary>
    /// Numeric sum: res equals the total of Positive minus the total of Negative.
    /// </summary>
    public class OptNNPlusExpr: OptNExprBase, IOptPlusExpr
    {
        public List<OptNExprBase> Positive;

        public List<OptNExprBase> Negative;

        
        public OptNNPlusExpr()
        {
            this.Positive = new List<OptNExprBase>();

            this.Negative = new List<OptNExprBase>();

            
        }
        
        /// <summary>
        /// Replaces every term in place with f's result and returns this. The 'as' cast turns any
        /// result that is not an OptNExprBase into null, so f must return numeric nodes.
        /// </summary>
        internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
        {
            int i;
            for (i = 0; i <= this.Positive.Count - 1; i++)
            this.Positive[i] = f(this.Positive[i]) as OptNExprBase;
            
            for (i = 0; i <= this.Negative.Count - 1; i++)
            this.Negative[i] = f(this.Negative[i]) as OptNExprBase;
            
            return this;
        }
        
        public override IOptExpr Optimize()
        {
            // Each term is optimised, flattened and optimised again before this level folds its
            // constants.
            TransformAllSubExprs(a => a.Optimize().Openup().Optimize());
            
            IOptExpr res;
            
            // если все слагаемые - константы, то - константа
            var constcount = Positive.Concat(Negative).Count(a => a is IOptLiteralExpr);
            // When every term is a literal the whole sum becomes one literal: Positive [2, 5] and
            // Negative [3] give 4. Two empty lists give the literal 0.
            if (constcount == Positive.Count + Negative.Count)
            {
                
                var lit = new OptNLiteralExpr();
                foreach (var opt in Positive)
                lit.res += opt.res;
                
                foreach (var opt in Negative)
                lit.res -= opt.res;

                return lit;
            }
            else
            // иначе ничего не оптимизируем, если их меньше двух
            if (constcount < 2)
            res = this;
            else
            // если меньше - считаем сумму констант и добавляем
            {
                // Non-literal terms keep their order and the literals merge into one value p:
                // Positive [x, 2, 3] and Negative [y, 1] give p = 4, and the result is [x, 4] -
                // [y].
                var npe = new OptNNPlusExpr();
                var p = 0.0;
                foreach (var opt in Positive)
                if (opt is IOptLiteralExpr)
                p = p + opt.res;
                else
                npe.Positive.Add(opt);
                foreach (var opt in Negative)
                if (opt is IOptLiteralExpr)
                p = p - opt.res;
                else
                npe.Negative.Add(opt);
                
                // A zero total is dropped: [x, 2] - [2] becomes [x] - [].
                if (p != 0.0)
                npe.Positive.Add(new OptNLiteralExpr(p));
                
                res = npe;
            }
            return res;
        }
        
        public IEnumerable<OptExprBase> GetPositive()
        {
            return this.Positive.Cast<OptExprBase>();
        }
        
        public IEnumerable<OptExprBase> GetNegative()
        {
            return this.Negative.Cast<OptExprBase>();
        }
        
        /// <summary>
        /// Collects names from all terms, Positive first; duplicates are kept.
        /// </summary>
        public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
        {
            var a = new VarNameContext(nn, ns, no);
            return Positive.SelectMany(a.GetPositiveVarNames).Concat(Negative.SelectMany(a.GetNegativeVarNames));
        }
        
        /// <summary>
        /// The fixer's method replaces each term with that term's own FixVarExprs result.
        /// </summary>
        public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            var a = new VarFixer(sn, ss, so, nn, ns, no);
            return TransformAllSubExprs(a.FixVarExpr);
        }
        
        public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
        {
            var a = new VarUnfixer(nn, ns, no);
            return TransformAllSubExprs(a.UnFixVarExpr);
        }
        
        public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            var a = new FinalVarFixer(sn, ss, so, nn, ns, no);
            return TransformAllSubExprs(a.FinalFixVarExpr);
        }
        
        /// <summary>
        /// Terms are opened first, so any nested OptNNPlusExpr is already flat, and one level of
        /// merging here removes all nested sums.
        /// </summary>
        public override IOptExpr Openup()
        {
            TransformAllSubExprs(a => a.Openup());
            
            IOptExpr res;
            
            // The check covers any IOptPlusExpr, but only OptNNPlusExpr terms are merged below;
            // other sums stay as single terms.
            if (Positive.Concat(Negative).Any(a => a is IOptPlusExpr))
            {
                
                var flat = new OptNNPlusExpr();
                foreach (var opt in Positive)
                {
                    if (opt is OptNNPlusExpr nnpe)
                    {
                        flat.Positive.AddRange(nnpe.Positive);
                        flat.Negative.AddRange(nnpe.Negative);
                    }
                    else
                    {
                        flat.Positive.Add(opt);
                    }
                }
                foreach (var opt in Negative)
                {
                    // A subtracted sum swaps its signs: for a - (b - c), b moves to Negative and c
                    // to Positive, giving a - b + c.
                    if (opt is OptNNPlusExpr nnpe)
                    {
                        flat.Negative.AddRange(nnpe.Positive);
                        flat.Positive.AddRange(nnpe.Negative);
                    }
                    else
                    {
                        flat.Negative.Add(opt);
                    }
                }
                res = flat;
            }
            else
            res = this;
            
            
            
            
            
            return res;
        }
        
        /// <summary>
        /// Reads the res of each term, so the terms' own calculations must run first. Starts from
        /// 0, so a sum with no terms gives 0.
        /// </summary>
        public void Calc()
        {
            this.res = 0;
            
            for (var i = 0; i <= this.Positive.Count - 1; i++)
            this.res = this.res + this.Positive[i].res;
            
            for (var i = 0; i <= this.Negative.Count - 1; i++)
            this.res = this.res - this.Negative[i].res;
        }
        
        /// <summary>
        /// Chains the terms' delegates, Positive before Negative, and then this node's Calc, so
        /// every term's res is up to date when the sum is taken. The result is never null because
        /// Calc is always appended.
        /// </summary>
        public override Action GetCalc()
        {
            Action calc = null;
            
            foreach (var opt in Positive.Concat(Negative))
            calc += opt.GetCalc();
            
            
            calc += Calc;
            
            return calc;
        }
        
        public override string ToString()
        {
            return $"( [{PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString<OptNExprBase>(this.Positive, "+")}]-[{PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString<OptNExprBase>(this.Negative, "+")}] )";
        }
    }
    
    /// <summary>
    /// Same as VarNameContext but for text terms, so GetStrVarNames can be used as a method group.
    /// </summary>
    public class StrVarNameContext
    {
        public string[] numVarNames;
        public string[] strVarNames;
        public string[] objVarNames;
        
        public StrVarNameContext(string[] _nn, string[] _ns, string[] _no)
        {
            this.numVarNames = _nn;
            this.strVarNames = _ns;
            this.objVarNames = _no;
        }
        
        protected internal StrVarNameContext()
        {
            
        }
        
        public IEnumerable<string> GetStrVarNames(OptSExprBase a)
        {
            return a.GetVarNames(this.numVarNames, this.strVarNames, this.objVarNames);
        }
    }
    
    /// <summary>
    /// Holds values and names and forwards them to FixVarExprs, so AltFixVarExpr can be passed as a
    /// delegate.
    /// </summary>
    public class AltVarFixer
    {
        public double[] numValues;
        public string[] strValues;
        public object[] objValues;
        public string[] numVarNames;
        public string[] strVarNames;
        public string[] objVarNames;
        
        public AltVarFixer(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
        {
            this.numValues = _sn;
            this.strValues = _ss;
            this.objValues = _so;
            this.numVarNames = _nn;
            this.strVarNames = _ns;
            this.objVarNames = _no;
        }
        
        protected internal AltVarFixer()
        {
            
        }
        
        public IOptExpr AltFixVarExpr(IOptExpr a)
        {
            return a.FixVarExprs(this.numValues, this.strValues, this.objValues, this.numVarNames, this.strVarNames, this.objVarNames);
        }
    }
    
    /// <summary>
    /// Holds the name arrays and forwards them to UnFixVarExprs through AltUnFixVarExpr.
    /// </summary>
    public class AltVarUnfixer
    {
        public string[] numVarNames;
        public string[] strVarNames;
        public string[] objVarNames;
        
        public AltVarUnfixer(string[] _nn, string[] _ns, string[] _no)
        {
            this.numVarNames = _nn;
            this.strVarNames = _ns;
            this.objVarNames = _no;
        }
        
        protected internal AltVarUnfixer()
        {
            
        }
        
        public IOptExpr AltUnFixVarExpr(IOptExpr a)
        {
            return a.UnFixVarExprs(this.numVarNames, this.strVarNames, this.objVarNames);
        }
    }
    
    /// <summary>
    /// Holds values and names and forwards them to FinalFixVarExprs through AltFinalFixVarExpr.
    /// </summary>
    public class AltFinalVarFixer
    {
        public double[] numValues;
        public string[] strValues;
        public object[] objValues;
        public string[] numVarNames;
        public string[] strVarNames;
        public string[] objVarNames;
        
        public AltFinalVarFixer(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
        {
            this.numValues = _sn;
            this.strValues = _ss;
            this.objValues = _so;
            this.numVarNames = _nn;
            this.strVarNames = _ns;
            this.objVarNames = _no;
        }
        
        protected internal AltFinalVarFixer()
        {
            
        }
        
        public IOptExpr AltFinalFixVarExpr(IOptExpr a)
        {
            return a.FinalFixVarExprs(this.numValues, this.strValues, this.objValues, this.numVarNames, this.strVarNames, this.objVarNames);
        }
    }
}
