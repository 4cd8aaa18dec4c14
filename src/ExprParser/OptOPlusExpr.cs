/*
 * Represents a sum whose operands are not fixed to number or string, kept as a Positive list that
 * is added and a Negative list that is subtracted. Optimize first optimizes every operand. It then
 * hands the operands to OptSOPlusExpr when any positive one is string-typed, or to OptNNPlusExpr
 * when all are numeric, and otherwise keeps this node. At run time GetCalc chains each operand's
 * calculation before Calc, so Calc can read the actual results and choose between concatenation
 * and arithmetic.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExprParser
{
	public class OptOPlusExpr:OptOExprBase,IOptPlusExpr,IOptExpr
	{
		public System.Collections.Generic.List<OptExprBase> Positive;
		public System.Collections.Generic.List<OptExprBase> Negative;
		
		public OptOPlusExpr() {InitializeLists();}
		public void InitializeLists()
		{
			Positive=new System.Collections.Generic.List<OptExprBase>();
			Negative=new System.Collections.Generic.List<OptExprBase>();
		}
		
		public System.Collections.Generic.IEnumerable<OptExprBase> GetPositive()
		{
			return Positive;
		}
		
		
		public System.Collections.Generic.IEnumerable<OptExprBase> GetNegative()
		{
			return Negative;
		}
		
		
		public override System.Collections.Generic.IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
		{
			return Positive.SelectMany(a=>a.GetVarNames(nn,ns,no)).Concat(Negative.SelectMany(a=>a.GetVarNames(nn,ns,no)));
		}
		
		/// <summary>
		/// Replaces each operand in place, positives first, and returns this so the variable-fixing
		/// and opening methods can return it directly; results are stored through an as-cast, so f
		/// is expected to return an OptExprBase.
		/// </summary>
		internal IOptExpr TransformAllSubExprs(Func<IOptExpr,IOptExpr> f)
		{
			for(var i=0;i<Positive.Count;i++)
				Positive[i]=f(Positive[i]) as OptExprBase;
			for(var i=0;i<Negative.Count;i++)
				Negative[i]=f(Negative[i]) as OptExprBase;
			return this;
		}
		
		public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
		{
			return this.TransformAllSubExprs(a=>a.FixVarExprs(sn,ss,so,nn,ns,no));
		}
		
		public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
		{
			return this.TransformAllSubExprs(a=>a.UnFixVarExprs(nn,ns,no));
		}
		
		public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
		{
			return this.TransformAllSubExprs(a=>a.FinalFixVarExprs(sn,ss,so,nn,ns,no));
		}
		
		public override IOptExpr Openup()
		{
			return this.TransformAllSubExprs(a=>a.Openup());
		}
		
		#region Transforms
		
		#region Optimize
		
		/// <summary>
		/// Optimizing again after Openup lets simplifications that appear once nested sums are
		/// flattened be applied in the same pass.
		/// </summary>
		public IOptExpr OptimizeSubExpr(IOptExpr a)
		{
			return a.Optimize().Openup().Optimize();
		}
		
		public bool IsSubSExpr(OptExprBase a)
		{
			return a is OptSExprBase;
		}
		
		public bool IsPositiveSubSExpr(OptExprBase a)
		{
			return a is OptSExprBase;
		}
		
		/// <summary>
		/// Builds a string literal from a literal operand: a double is formatted with
		/// OptExprBase.nfi and a null value becomes an empty string; non-literals pass through
		/// unchanged.
		/// </summary>
		public OptExprBase ConvertLiteralToString(OptExprBase a)
		{
			if(a is IOptLiteralExpr)
			{
				var value=a.GetRes();
				if(value is double d)
					value=d.ToString(OptExprBase.nfi);
				else if(value==null)
					value="";
				return new OptSLiteralExpr(value as string);
			}
			else return a;
		}
		
		public bool IsNSubExpr(OptExprBase a)
		{
			return a is OptNExprBase;
		}
		
		public OptNExprBase AsNSubExpr(OptExprBase a)
		{
			return a as OptNExprBase;
		}
		
		public OptNExprBase AsNegativeNSubExpr(OptExprBase a)
		{
			return a as OptNExprBase;
		}
		
		/// <inheritdoc />
		public override IOptExpr Optimize()
		{ 
            this.TransformAllSubExprs(OptimizeSubExpr);
			// A string-typed operand cannot be subtracted, so this is rejected before any
			// rewriting.
			if(Negative.Any(IsSubSExpr))
				throw new CannotSubStringExprException(this,Negative);
			if(Positive.Any(IsPositiveSubSExpr))
			{
				// Once any positive operand is string-typed the whole sum is a concatenation,
				// which has no subtraction, so any negative operand at all is an error.
				if(Negative.Any())
					throw new CannotSubStringExprException(this,Negative);
				var sPlus=new OptSOPlusExpr();
				sPlus.Positive=Positive.ConvertAll(ConvertLiteralToString);
				return sPlus.Optimize();
			}
			else
			{
				// Only when every operand, positive and negative, is numeric does the sum become a
				// purely numeric node; a mix with operands of undetermined type stays as this node
				// and is resolved in Calc.
				var Exprs=Positive.Concat(Negative);
				if(Exprs.All(IsNSubExpr))
				{
					var nPlus=new OptNNPlusExpr();
					nPlus.Positive=Positive.ConvertAll(AsNSubExpr);
					nPlus.Negative=Negative.ConvertAll(AsNegativeNSubExpr);
					return nPlus.Optimize();
				}
				else return this;
			}
		}
		#endregion Optimize
		
		#endregion Transforms
		
		public bool IsStringResult(OptExprBase a)
		{
            return a.GetRes() is string;
		}
		internal void Calc()
		{
			// The choice is made on each evaluation from the actual results: a single string
			// result among the operands turns the whole sum into concatenation.
			if(Positive.Concat(Negative).Any(a=>a.GetRes() is string))
			{
			
				if(Negative.Any())
					throw new CannotSubStringExprException(this,Negative);
				var res=new System.Text.StringBuilder();
            
				// Nulls are skipped and doubles are formatted with nfi, so Positive results 1 and
				// "a" give "1a".
				for (var i=0;i<Positive.Count;i++)
				{
					var ValOfOperand=Positive[i].GetRes();
					if(ValOfOperand!=null)
					{
						if(ValOfOperand is double d)
							res.Append(d.ToString(OptExprBase.nfi));
						else
							res.Append(ValOfOperand as string);
					}
				}
				this.res=res.ToString();
			}
			else
			{
				// Null results count as zero: Positive results 5 and null with a Negative result 2
				// give 3.
				var doubles=0d;
				for (var i=0;i<Positive.Count;i++)
				{
					var ValOfOperand=Positive[i].GetRes();
					if (ValOfOperand!=null)
					doubles+= (double)ValOfOperand;
				}
				for (var i=0;i<Negative.Count;i++)
				{
					var ValOfOperand=Negative[i].GetRes();
					if (ValOfOperand!=null)
					doubles-= (double)ValOfOperand;
				}
				this.res=doubles;
			}
		}
		///<inheritdoc />
		public override Action GetCalc()
		{
			// Operand calculations are added to the delegate first, so their results are set
			// before Calc runs last and reads them.
			Action res=null;
			foreach(var op in Positive.Concat(Negative))
				res+=op.GetCalc();
			res+=Calc;
			return res;
		}

		public override string ToString()
		{
			return $"( [{string.Join("+",Positive)}]-[{string.Join("+",Negative)}] )";
		}
	}
}
