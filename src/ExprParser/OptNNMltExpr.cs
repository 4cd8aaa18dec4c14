/*
 * Represents a numeric product as two lists of factors: everything in Positive is multiplied and
 * everything in Negative is divided, so a*b/c is Positive [a, b] and Negative [c]. Each rewriting
 * pass goes through TransformAllSubExprs, which swaps every factor for its rewritten form before
 * this node does its own work. Openup flattens nested products, and Optimize then folds the
 * literal factors together. GetCalc chains the factors' calculations ahead of Calc, so every
 * child's res is set before Calc reads it.
 */
using System.Collections.Generic;
using System.Linq;
namespace ExprParser
{
	
	public class OptNNMltExpr : OptNExprBase, IOptMltExpr
	{
		public List<OptNExprBase> Positive;
		public List<OptNExprBase> Negative;
		public OptNNMltExpr() : base()
		{
			this.Positive = new List<OptNExprBase>();
			this.Negative = new List<OptNExprBase>();
		}
		/// <summary>
		/// Changes the lists in place and returns this, so a caller that uses the return value and
		/// a caller that ignores it see the same node.
		/// </summary>
		internal IOptExpr TransformAllSubExprs(System.Func<IOptExpr, IOptExpr> f)
		{
			for ( var i = 0; i < this.Positive.Count; i += 1 )
			{
				this.Positive[i] = f(this.Positive[i]) as OptNExprBase;
			}
			for ( var i = 0; i < this.Negative.Count; i += 1 )
			{
				this.Negative[i] = f(this.Negative[i]) as OptNExprBase;
			}
			return this;
		}
		public override IOptExpr Optimize()
		{
			this.TransformAllSubExprs(a =>
			  {
			  	return a.Optimize().Openup().Optimize();
			  }
			 );
			var all = this.Positive.Concat(this.Negative);
			var literalCount = System.Linq.Enumerable.Count<OptNExprBase>(all, a =>
							 {
							 	return a is IOptLiteralExpr;
							 }
						   );
			// When every factor is a literal, the whole product becomes one literal: Positive [2,
			// 3] and Negative [4] give 1*2*3/4 = 1.5. An empty node also ends up here, because 0
			// literals equals 0 factors, and it yields 1.0.
			if ( literalCount == ( ( this.Positive.Count + this.Negative.Count ) ) )
			{
				var lit = new OptNLiteralExpr(1.0);
				foreach ( var f in this.Positive )
				{
					lit.res = ( lit.res * f.res );
				}
				foreach ( var f in this.Negative )
				{
					lit.res = ( lit.res / f.res );
				}
				return lit;
			}
			// With zero or one literal there is nothing to combine, so the node is kept as it is.
			if ( literalCount < 2 )
				return this;
			var res = new OptNNMltExpr();
			var lres = 1.0;
			foreach ( var t in this.Positive )
			{
				if ( t is IOptLiteralExpr )
				{
					lres *= t.res;
				}
				else
				{
					res.Positive.Add(t);
				}
			}
			foreach ( var t in this.Negative )
			{
				if ( t is IOptLiteralExpr )
				{
					lres /= t.res;
				}
				else
				{
					res.Negative.Add(t);
				}
			}
			// A combined factor of exactly 1.0 is dropped: Positive [x, 2] with Negative [2]
			// becomes just Positive [x].
			if ( lres != 1.0 )
				res.Positive.Add(new OptNLiteralExpr(lres));
			return res;
		}
		public bool AnyNegative()
		{
			return this.Negative.Any();
		}
		public IEnumerable<OptExprBase> GetPositive()
		{
			return this.Positive.Select(a =>
			  {
			  	return a as OptExprBase;
			  }
			 );
		}
		public IEnumerable<OptExprBase> GetNegative()
		{
			return this.Negative.Select(a =>
			  {
			  	return a as OptExprBase;
			  }
			 );
		}
		public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
		{
			return this.Positive.SelectMany(a =>
			  {
			  	return a.GetVarNames(nn, ns, no);
			  }
			 ).Concat(this.Negative.SelectMany(a =>
										 {
										 	return a.GetVarNames(nn, ns, no);
										 }
									   )
					 );
		}
		public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
		{
			return this.TransformAllSubExprs(a =>
			  {
			  	return a.FixVarExprs(sn, ss, so, nn, ns, no);
			  }
			 );
		}
		public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
		{
			return this.TransformAllSubExprs(a =>
			  {
			  	return a.UnFixVarExprs(nn, ns, no);
			  }
			 );
		}
		public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
		{
			return this.TransformAllSubExprs(a =>
			  {
			  	return a.FinalFixVarExprs(sn, ss, so, nn, ns, no);
			  }
			 );
		}
		public override IOptExpr Openup()
		{
			this.TransformAllSubExprs(a =>
			  {
			  	return a.Openup();
			  }
			 );
			// The children are already opened, so one level of splicing is enough to flatten the
			// product. Only nested OptNNMltExpr factors are spliced; other product kinds stay as
			// ordinary factors.
			if ( this.Positive.Concat(this.Negative).Any(a =>
								   {
								   	return a is IOptMltExpr;
								   }
								 )
			   )
			{
				var res = new OptNNMltExpr();
				foreach ( var t in this.Positive )
				{
					if ( t is OptNNMltExpr p )
					{
						res.Positive.AddRange(p.Positive);
						res.Negative.AddRange(p.Negative);
						continue;
					}
					res.Positive.Add(t);
				}
				foreach ( var t in this.Negative )
				{
					// Dividing by a nested quotient inverts it: x / (a/b) puts a in Negative and b
					// in Positive.
					if ( t is OptNNMltExpr p )
					{
						res.Negative.AddRange(p.Positive);
						res.Positive.AddRange(p.Negative);
						continue;
					}
					res.Negative.Add(t);
				}
				return res;
			}
			return this;
		}
		internal void Calc()
		{
			this.res = 1.0;
			for ( var i = 0; i < this.Positive.Count; i += 1 )
			{
				this.res *= this.Positive[i].res;
			}
			for ( var i = 0; i < this.Negative.Count; i += 1 )
			{
				this.res /= this.Negative[i].res;
			}
		}
		public override System.Action GetCalc()
		{
			// Starts from null. Adding delegates builds one invocation list that runs the factors'
			// calculations in list order and this node's Calc last.
			var res = default(System.Action);
			foreach ( var t in this.Positive.Concat(this.Negative) )
			{
				res += t.GetCalc();
			}
			res += this.Calc;
			return res;
		}
		public override string ToString()
		{
			return string.Format("( [{0}]/[{1}] )", string.Join("*", this.Positive), string.Join("*", this.Negative));
		}
	}

}
