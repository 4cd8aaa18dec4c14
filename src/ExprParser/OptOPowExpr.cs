using System;
using System.Collections.Generic;
using System.Linq;

namespace ExprParser
{
	/// <summary>
	/// A power chain: Positive[0] raised to the items after it, from the right, so a^b^c is
	/// a^(b^c). Every operand must give a number; null counts as 0.
	/// </summary>
	public class OptOPowExpr : OptOExprBase, IOptPowExpr
	{
		public List<OptExprBase> Positive = new List<OptExprBase>();
		
		public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
		{
			return Positive.SelectMany(a => a.GetVarNames(nn, ns, no));
		}
		
		internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
		{
			for (var i = 0; i < Positive.Count; i++)
				Positive[i] = f(Positive[i]) as OptExprBase;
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
			return TransformAllSubExprs(a => a.Openup());
		}
		
		/// <summary>
		/// A text operand is an error already here; an all-literal chain folds into one number.
		/// </summary>
		public override IOptExpr Optimize()
		{
			TransformAllSubExprs(a => a.Optimize().Openup().Optimize());
			if (Positive.Any(a => a is OptSExprBase))
				throw new ExpectedNumValueException(this);
			if (Positive.All(a => a is IOptLiteralExpr))
			{
				GetCalc()();
				return new OptNLiteralExpr((double)res);
			}
			return this;
		}
		
		double NumOf(OptExprBase a)
		{
			var v = a.GetRes();
			if (v is string)
				throw new ExpectedNumValueException(this);
			return v == null ? 0 : (double)v;
		}
		
		internal void Calc()
		{
			var r = NumOf(Positive[Positive.Count - 1]);
			for (var i = Positive.Count - 2; i >= 0; i--)
				r = Math.Pow(NumOf(Positive[i]), r);
			res = r;
		}
		
		public override Action GetCalc()
		{
			Action act = null;
			foreach (var a in Positive)
				act += a.GetCalc();
			act += Calc;
			return act;
		}
		
		public override string ToString()
		{
			return $"( {string.Join("^", Positive)} )";
		}
	}
}
