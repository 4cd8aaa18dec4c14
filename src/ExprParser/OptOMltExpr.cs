/*
 * Multiplies and divides subexpressions whose result type is only known at run time, so the result
 * is either a number or a repeated string. Optimize simplifies the children, flattens nested
 * products through Openup and, where the types allow, swaps this node for a string-repetition
 * node, a numeric product, or a copy with its literals folded. GetCalc chains the children's
 * calculations before Calc, which reads their results and stores the product in res.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;
using PABCSystem;

namespace ExprParser
{
    public class OptOMltExpr : OptOExprBase, IOptMltExpr
    {
        /// <summary>
        /// Factors that multiply the result; a string operand, if any, must be here.
        /// </summary>
        public List<OptExprBase> Positive;

        public List<OptExprBase> Negative;

        public OptOMltExpr()
        {
            Positive = new List<OptExprBase>();
            Negative = new List<OptExprBase>();
        }

        public bool AnyNegative()
        {
            return Negative.Any();
        }
        public IEnumerable<OptExprBase> GetPositive()
        {
            return Positive;
        }
        public IEnumerable<OptExprBase> GetNegative()
        {
            return Negative;
        }
        public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
        {
            return Positive.SelectMany(a => a.GetVarNames(nn, ns, no))
                .Concat(Negative.SelectMany(a => a.GetVarNames(nn, ns, no)));
        }

        /// <summary>
        /// Replaces each child in place with f's result and returns this same node, so the fix and
        /// unfix passes rewrite the tree without building a new product.
        /// </summary>
        internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
        {
            for (int i = 0, m = Positive.Count - 1; i <= m; i++)
                Positive[i] = f(Positive[i]) as OptExprBase;
            for (int i = 0, m = Negative.Count - 1; i <= m; i++)
                Negative[i] = f(Negative[i]) as OptExprBase;
            return this;
        }
        public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            return TransformAllSubExprs(a => a.FixVarExprs(sn, ss, so, nn, ns, no));
        }
        public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
        {
            return TransformAllSubExprs(a => a.UnFixVarExprs(nn, ns, no));
        }
        public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            return TransformAllSubExprs(a => a.FinalFixVarExprs(sn, ss, so, nn, ns, no));
        }

        public override IOptExpr Openup()
        {
            TransformAllSubExprs(a => a.Openup());
            // Flattening happens only when a child is itself a product; a nested product under
            // Negative has its numerator and denominator swapped, so a / (b / c) becomes Positive
            // [a, c], Negative [b].
            if ((Positive.Concat(Negative).Any(a => a is IOptMltExpr)))
            {
                var res = new OptOMltExpr();
                foreach (var i in Positive)
                    if (i is IOptMltExpr p)
                    {
                        res.Positive.AddRange(p.GetPositive());
                        res.Negative.AddRange(p.GetNegative());
                    }
                    else
                        res.Positive.Add(i);
                foreach (var i in Negative)
                    if (i is IOptMltExpr p)
                    {
                        res.Negative.AddRange(p.GetPositive());
                        res.Positive.AddRange(p.GetNegative());
                    }
                    else
                        res.Negative.Add(i);
                return res;
            }
            else
                return this;
        }
        public override IOptExpr Optimize()
        {
            // Children are optimized, flattened and optimized again, so literals exposed by
            // flattening can also be folded.
            TransformAllSubExprs(a => a.Optimize().Openup().Optimize());
            // A string-typed child turns the product into string repetition, which allows one
            // string and no divisors.
            int count = (Positive.Concat(Negative).Count(a => a is OptSExprBase));
            if (count > 1)
                throw new CannotMltALotStringsException(this, Positive.Concat(Negative).Where(a => a is OptSExprBase));
            if (count == 1)
            {
                if (Negative.Any())
                    throw new CannotDivStringExprException(this, Positive, Negative);
                var res = new OptSOMltExpr();
                var reso = new OptOMltExpr();
                foreach (var i in Positive)
                    if (i is OptSExprBase se)
                        res.Base = se;
                    else
                        reso.Positive.Add(i);
                // The remaining factors form the repeat count, so "ab" * 2 * n gives Base "ab" and
                // count [2 * n].
                res.Positive = reso;
                return res.Optimize();
            }
            else if (Positive.Concat(Negative).All(a => a is OptNExprBase))
            {
                var res = new OptNNMltExpr();
                res.Positive = Positive.ConvertAll(a => a as OptNExprBase);
                res.Negative = Negative.ConvertAll(a => a as OptNExprBase);
                return res.Optimize();
            }
            else if ((Positive.Concat(Negative).Count(a => a is IOptLiteralExpr) >= 2))
            {
                // Numeric literals are combined into one constant and other children kept;
                // Positive [2, x], Negative [4] gives Positive [x, 0.5], and a constant of exactly
                // 1 is dropped.
                var res = new OptOMltExpr();
                var lit = 1.0;
                foreach (var i in Positive)
                    if (i is OptNLiteralExpr n)
                        lit *= n.res;
                    else
                        res.Positive.Add(i);
                foreach (var i in Negative)
                    if (i is OptNLiteralExpr n)
                        lit /= n.res;
                    else
                        res.Negative.Add(i);
                if (lit != 1) res.Positive.Add(new OptNLiteralExpr(lit));
                return res;
            }
            else
            {
                return this;
            }

        }

        public bool IsStringResult(OptExprBase a) { return a.GetRes() is string; }
        public object ResultOf(OptExprBase a) { return a.GetRes(); }
        public bool IsStringValue(object a) { return a is string; }
        /// <summary>
        /// Reads the children's current results, so their own calculations must already have run.
        /// </summary>
        internal void Calc()
        {
            string lhs;
            // If any factor yields a string, the product repeats that string and divisors are
            // rejected.
            if ((Positive.Concat(Negative).Any(a => a.GetRes() is string)))
            {
                if (Negative.Any())
                    throw new CannotDivStringExprException(this, Positive, Negative);
                double rhs = 1;
                lhs = null;
                for (int i = 0, m = Positive.Count - 1; i <= m; i++)
                {
                    var s = Positive[i].GetRes();
                    if (s is string)
                        if (lhs == null)
                            lhs = s as string;
                        else
                            throw new CannotMltALotStringsException(this, Positive.Select(a => a.GetRes()).Where(a => a is string));
                    else if (s == null)
                    {
                        // A null factor makes the whole repetition an empty string.
                        res = "";
                        return;
                    }
                    else
                        rhs *= (double)s;
                }

                // The count rounds half up, so 2.6 gives 3 copies and 2.4 gives 2; a negative
                // count or a length above int.MaxValue throws before the builder is allocated.
                var copies = new BigInteger(Math.Floor(rhs + .5));
                if (copies < 0)
                    throw new CanNotMltNegStringException(this, copies);
                var length = copies * lhs.Length;
                if (length > int.MaxValue)
                    throw new TooBigStringException(this, length);
                var sb = new StringBuilder((int)length);
                // An empty string skips the loop, which also avoids casting a count beyond int
                // range.
                for (int i = 1, m = lhs.Length == 0 ? 0 : (int)copies; i <= m; i++)
                    sb.Append(lhs);
                res = sb.ToString();
            }
            else
            {
                // In numeric mode a null factor counts as zero and a null divisor divides by zero,
                // giving infinity or NaN under double arithmetic.
                double res1 = 1;
                for (int i = 0, m = Positive.Count - 1; i <= m; i++)
                {
                    var s = Positive[i].GetRes();
                    if (s == null) res1 = 0;
                    else res1 *= (double)s;
                }
                for (int i = 0, m = Negative.Count - 1; i <= m; i++)
                {
                    var s = Negative[i].GetRes();
                    if (s == null) res1 /= 0;
                    else res1 /= (double)s;
                }
                res = res1;
            }
        }

        public override Action GetCalc()
        {
            Action act = null;
            {
                // Children run first, Positive then Negative, and Calc last, so every child's
                // result is ready when Calc reads it.
                foreach (var i in Positive.Concat(Negative))
                    act += i.GetCalc();
                act += Calc;
                return act;
            }
        }

        public override string ToString()
        {
            // Renders as "( [a*b]/[c] )".
            return string.Format("( [{0}]/[{1}] )", Positive.JoinIntoString("*"), Negative.JoinIntoString("*"));
        }
    }
}
