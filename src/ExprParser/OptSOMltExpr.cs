/*
 * Repeats one string by a count expression. Optimize rejects a string count or any division and
 * hands a numeric count to a more specific node; Openup pulls the string out of a product nested
 * in Base and gathers the other factors into one numeric product. GetCalc runs Base and the count
 * before Calc, which rounds the count and builds the repeated string into res.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;

namespace ExprParser
{
    public class OptSOMltExpr : OptSExprBase, IOptMltExpr
    {
        /// <summary>
        /// The string operand being repeated.
        /// </summary>
        public OptSExprBase Base;

        /// <summary>
        /// The repeat-count expression, which must end up numeric.
        /// </summary>
        public OptExprBase Positive;

        public override IOptExpr Optimize()
        {
            // Children are simplified first so the type checks below see their final forms.
            TransformAllSubExprs(a => a.Optimize().Openup().Optimize());
            if (Positive is OptSExprBase)
                throw new CannotMltALotStringsException(this, Base, Positive);
            if (Positive is IOptMltExpr f && f.AnyNegative())
                throw new CannotDivStringExprException(this, f.GetPositive().Prepend(Base as OptExprBase), f.GetNegative());
            // A numeric count lets the string-by-number node take over and optimize further.
            if (Positive is OptNExprBase)
                return new OptSNMltExpr { Base = Base, Positive = Positive as OptNExprBase }.Optimize();
            return this;
        }

        public bool AnyNegative()
        {
            return false;
        }
        /// <summary>
        /// Reports Base and the count as two multiplied factors, so an enclosing product flattens
        /// this node without divisors.
        /// </summary>
        public IEnumerable<OptExprBase> GetPositive()
        {
            return new[] { Base, Positive };
        }
        public IEnumerable<OptExprBase> GetNegative()
        {
            return new OptExprBase[] { };
        }
        public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
        {
            return Base.GetVarNames(nn, ns, no).Concat(Positive.GetVarNames(nn, ns, no));
        }

        internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
        {
            Base = f(Base) as OptSExprBase;
            Positive = f(Positive) as OptExprBase;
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
            // When Base is itself a product, its string factor becomes the new Base and its other
            // positive factors join the count; a second string factor throws, and factors of
            // unknown type are converted to numeric form.
            if (Base is IOptMltExpr o)
            {
                var res = new OptSNMltExpr();
                var newp = new OptNNMltExpr();
                foreach (var i in o.GetPositive())
                    if (i is OptSExprBase)
                        if (res.Base == null)
                            res.Base = i as OptSExprBase;
                        else
                            throw new CannotMltALotStringsException(this, res.Base, i);
                    else if (i is OptNExprBase)
                        newp.Positive.Add(i as OptNExprBase);
                    else
                        newp.Positive.Add(OptExprBase.AsDefinitelyNumExpr(i, () => throw new CannotMltALotStringsException(this, res.Base, i)) as OptNExprBase);
                // A count that is already a numeric product is spliced in factor by factor instead
                // of nested.
                if (Positive is OptNNMltExpr u)
                    newp.Positive.AddRange(u.Positive);
                else
                    newp.Positive.Add(Positive as OptNExprBase ?? OptExprBase.AsDefinitelyNumExpr(Positive, null) as OptNExprBase);
                res.Positive = newp;
                return res;
            }
            else
                return this;
        }
        internal void Calc()
        {
            string lhs;
            object rhs;
            lhs = Base.res;
            rhs = Positive.GetRes();
            // A null count yields an empty string, and a non-numeric count is rejected.
            if (rhs == null)
            {
                res = "";
                return;
            }
            if (!(rhs is double))
                throw new CannotMltALotStringsException(this, Base, rhs);
            // Rounds half up, so a count of 2.5 makes 3 copies; negative counts and lengths above
            // int.MaxValue throw before the builder is allocated.
            var copies = new BigInteger(Math.Floor((double)rhs + .5));
            if (copies < 0)
                throw new CanNotMltNegStringException(this, copies);
            var length = copies * lhs.Length;
            if (length > int.MaxValue)
                throw new TooBigStringException(this, length);
            var sb = new StringBuilder((int)length);
            // With an empty string the loop is skipped, which also avoids casting a count beyond
            // int range.
            for (int i = 1, m = lhs.Length == 0 ? 0 : (int)copies; i <= m; i++)
                sb.Append(lhs);
            res = sb.ToString();
        }
        public override Action GetCalc()
        {
            // Base and the count are computed before Calc reads their results.
            Action act = null;
            act += Base.GetCalc();
            act += Positive.GetCalc();
            act += Calc;
            return act;
        }

        public override string ToString()
        {
            return string.Format("( {0}*{1} )", Base, Positive);
        }
    }
}
