/*
 * Represents a string repeated a numeric number of times, with Base as the string and Positive as
 * the count. Rewriting passes go through TransformAllSubExprs, which replaces both parts in place.
 * Optimize rejects a count that involves division and builds the repeated string right away when
 * both parts are literals. Openup moves the numeric factors of a product in Base into the count.
 * GetCalc runs Base, then Positive, then Calc, which repeats the string at run time with the same
 * checks as the literal case.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Numerics;
namespace ExprParser
{
	
	public class OptSNMltExpr : OptSExprBase, IOptMltExpr
	{
		public OptSExprBase Base;
		public OptNExprBase Positive;
		public OptSNMltExpr() : base()
		{
		}
		internal IOptExpr TransformAllSubExprs(System.Func<IOptExpr, IOptExpr> f)
		{
			this.Base = f(this.Base) as OptSExprBase;
			this.Positive = f(this.Positive) as OptNExprBase;
			return this;
		}
		public override IOptExpr Optimize()
		{
			this.TransformAllSubExprs(a =>
			   {
			   	return a.Optimize().Openup().Optimize();
			   }
			 );
			// A count that is itself a product with divisors is rejected. The error reports the
			// string plus the numeric factors as one group and the divisors as another.
			if ( this.Positive is IOptMltExpr p && p.AnyNegative() )
			{
				throw new CannotDivStringExprException(this, p.GetPositive().Prepend(this.Base as OptExprBase), p.GetNegative());
			}
			if ( this.Base is IOptLiteralExpr && this.Positive is IOptLiteralExpr  )
			{
				var text = this.Base.res;
				var times = this.Positive.res;
				// Rounds the count to the nearest whole number by adding 0.5 and rounding down: 2.5
				// gives 3, 2.4 gives 2.
				var copies = new System.Numerics.BigInteger(System.Math.Floor(times + 0.5));
				if ( copies < 0 )
				{
					throw new CanNotMltNegStringException(this, copies);
				}
				var length = copies * text.Length;
				// The length is checked as a BigInteger before the cast, so a huge result fails
				// here instead of overflowing. For non-empty text, this check also keeps copies
				// within int range for the loop's cast.
				if ( length > int.MaxValue )
				{
					throw new TooBigStringException(this, length);
				}
				var sb = new System.Text.StringBuilder((int)length);
				// Empty text loops zero times, so copies is never cast when it passed the length
				// check only because the length is 0. For example, "ab" with a count of 2.6 gives
				// copies 3 and the result "ababab".
				for ( var j = 1; j <= ( text.Length == 0 ? 0 : (int)copies ); j += 1 )
				{
					sb.Append(text);
				}
				return new OptSLiteralExpr(sb.ToString());
			}
			return this;
		}
		public bool AnyNegative()
		{
			return false;
		}
		public IEnumerable<OptExprBase> GetPositive()
		{
			return new OptExprBase[] 
			{
				this.Base,
				this.Positive
			};
		}
		public IEnumerable<OptExprBase> GetNegative()
		{
			return new OptExprBase[0];
		}
		public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
		{
			return this.Base.GetVarNames(nn, ns, no).Concat(this.Positive.GetVarNames(nn, ns, no)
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
			OptSNMltExpr res = this;
			// Turns (s * n1 * n2) * n3 into s * (n1 * n2 * n3). The single string factor becomes
			// the new Base, and the numeric factors plus the old count are gathered into one
			// numeric product.
			if ( res.Base is IOptMltExpr p )
			{
				var s1 = new OptSNMltExpr();
				var s2 = new OptNNMltExpr();
				foreach ( var t in p.GetPositive() )
				{
					if ( t is OptSExprBase )
					{
						if ( s1.Base == null )
						{
							s1.Base = t as OptSExprBase;
						}
						else
						{
							// A product can hold only one string factor; a second one raises an
							// error that names both.
							throw new CannotMltALotStringsException(this, new object[]{s1.Base, t});
						}
					}
					else
					 if ( t is OptNExprBase )
					{
						s2.Positive.Add(t as OptNExprBase);
					}
					else
					{
						// A factor that is neither string nor numeric goes through
						// AsDefinitelyNumExpr with a callback that raises the
						// string-multiplication error.
						s2.Positive.Add((OptExprBase.AsDefinitelyNumExpr(t, () =>
								{
									throw new CannotMltALotStringsException(this, new object[]{this.Base, default(OptExprBase)});
								}
							) as OptNExprBase));
					}
				}
				// An existing numeric product used as the count contributes its Positive factors
				// directly instead of being nested.
				if ( res.Positive is OptNNMltExpr p1 )
				{
					s2.Positive.AddRange(p1.Positive);
				}
				else
				{
					s2.Positive.Add(res.Positive);
				}
				s1.Positive = s2;
				res = s1;
			}
			return res;
		}
		internal void Calc()
		{
			// This is the run-time version of the literal branch in Optimize. Base.res and
			// Positive.res must already be set by the delegates that GetCalc places before this
			// one.
			var text = this.Base.res;
			var times = this.Positive.res;
			var copies = new System.Numerics.BigInteger(System.Math.Floor(times + 0.5));
			if ( copies < 0 )
			{
				throw new CanNotMltNegStringException(this, copies);
			}
			var length = copies * text.Length;
			if ( length > int.MaxValue )
			{
				throw new TooBigStringException(this, length);
			}
			var sb = new System.Text.StringBuilder((int)length);
			for ( var j = 1; j <= ( text.Length == 0 ? 0 : (int)copies ); j += 1 )
			{
				sb.Append(text);
			}
			this.res = sb.ToString();
		}
		public override System.Action GetCalc()
		{
			var res = default(System.Action);
			res += this.Base.GetCalc();
			res += this.Positive.GetCalc();
			res += this.Calc;
			return res;
		}
		public override string ToString()
		{
			return string.Format("( {0}*{1} )", this.Base, this.Positive);
		}
	}

}
