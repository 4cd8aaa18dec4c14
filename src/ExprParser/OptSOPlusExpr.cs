/*
 * Represents a string concatenation whose operands may be of any expression type; it has only a
 * Positive list and reports no negatives. Optimize optimizes every operand, then acts on how many
 * operands are literals. If all are literals it folds them into one string literal. If all are
 * string-typed or literal it converts the node into an OptSSPlusExpr. Otherwise it merges each run
 * of adjacent literals. Openup flattens nested string-typed sums into this list, and GetCalc
 * chains operand calculations before Calc, which concatenates their results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ExprParser
{
	public class OptSOPlusExpr:OptSExprBase,IOptPlusExpr,IOptExpr
	{
		
		public System.Collections.Generic.List<OptExprBase> Positive;
		
		public OptSOPlusExpr() {InitializePositive();}
		public void InitializePositive()
		{Positive=new System.Collections.Generic.List<OptExprBase>();}
		
		#region Transforms
		/// <summary>
		/// Replaces each operand in place and returns this; results are stored through an as-cast
		/// to OptExprBase.
		/// </summary>
		internal IOptExpr TransformAllSubExprs(Func<IOptExpr,IOptExpr> f)
		{
			
					for(var i=0;i<Positive.Count;i++)
						Positive[i]=f(Positive[i]) as OptExprBase;

			return this;
		}
		
		#region Optimize
		
		public IOptExpr OptimizeSubExpr(IOptExpr a)
		{
			return a.Optimize().Openup().Optimize();
		}
		
		public bool IsLiteralSubExpr(OptExprBase a)
		{
			return a is IOptLiteralExpr;
		}
		
		public bool IsSimpleOrLiteral(OptExprBase a)
		{
			return a is OptSExprBase || a is IOptLiteralExpr;
		}
		
		/// <summary>
		/// String-typed operands pass through unchanged. Any other operand becomes a string
		/// literal: a double is formatted with nfi, and every non-double value becomes the text
		/// "null".
		/// </summary>
		public OptSExprBase ToSimpleExpr(OptExprBase a)
		{
			if(a is OptSExprBase)
				return a as OptSExprBase;
			var value=a.GetRes();
			if(value is double d)
				return new OptSLiteralExpr(d.ToString(OptExprBase.nfi));
			else
				return new OptSLiteralExpr("null");
		}
		
		/// <inheritdoc />
		public override IOptExpr Optimize()
		{ 
			
			this.TransformAllSubExprs(OptimizeSubExpr);
			
			// The literal count selects the branch: all literals, every operand string-typed or
			// literal, fewer than two literals, or two or more.
			var literalCount=Positive.Count(a=>a is IOptLiteralExpr);
			if(literalCount==Positive.Count)
			{
				//Все операнды являются константами типа string или double
				//Так что сворачиваем их в одну строку и this возвращоем как литерал string
				var strings=new System.Text.StringBuilder();
				// A double is formatted with nfi and any other result is appended as is, so
				// literals "a", 1 and "b" fold into the single literal "a1b".
				foreach(var o in Positive)
					strings.Append(o.GetRes() is double d ? d.ToString(OptExprBase.nfi) : o.GetRes());
				return new OptSLiteralExpr(strings.ToString());
				
			}else
			if(Positive.All(a=>a is OptSExprBase || a is IOptLiteralExpr))
			{
				return (new OptSSPlusExpr()
				        {
				        	Positive=Positive.ConvertAll(ToSimpleExpr)
				        }
				       ).Optimize();
			}else
			if(literalCount<2)
			{
				//Сворачивать операдны нечего. Только один или ноль операндов - литералы.
				return this;
			}
			else
			{
				//Сворачиваем подряд идущие операнды - константы - в одну строку
				var new_plus=new OptSOPlusExpr();
				// Each run of adjacent literals is merged into one literal placed where the run
				// stood, and runs that yield an empty string are dropped; x, "a", 1, y, "b"
				// becomes x, "a1", y, "b".
				var strings=new System.Text.StringBuilder();
				var open_strings=false;
				foreach(var o in Positive)
					if(o is IOptLiteralExpr)
				{
					open_strings=true;
					strings.Append(o.GetRes() is double d ? d.ToString(OptExprBase.nfi) : o.GetRes());
				}
				else
				{
					if(open_strings)
					{
						
						open_strings=false;
						if(strings.Length!=0)
							new_plus.Positive.Add(new OptSLiteralExpr(strings.ToString()));
						strings.Clear();
					}
					new_plus.Positive.Add(o);
				}
				// A run still open after the last operand is flushed here; without this step,
				// trailing literals would be lost.
				if(open_strings)
				{
					
					if(strings.Length!=0)
						new_plus.Positive.Add(new OptSLiteralExpr(strings.ToString()));
					strings.Clear();
				}
				
				return new_plus;
			}
			
		}
		#endregion Optimize
		/// <inheritdoc />
		public override IOptExpr Openup()
		{ 
			this.TransformAllSubExprs(a=>a.Openup());
			
			
			// Children are opened first, so a nested string-typed sum has already flattened
			// itself, and splicing in its positives one level deep turns [a+[b+c]] into [a+b+c].
			if(Positive.Any(a=>a is IOptPlusExpr && a is OptSExprBase))
			{
				var res=new OptSOPlusExpr();
				
				foreach(var o in Positive)
				{
					if(o is OptSExprBase && o is IOptPlusExpr io)
						res.Positive.AddRange(io.GetPositive());
						else
						res.Positive.Add(o);
				}
				
				
				return res;
			}
			
			return this;
		}
		
		#endregion Transforms
		
		public System.Collections.Generic.IEnumerable<OptExprBase> GetPositive()
		{
			return Positive;
		}
		/// <summary>
		/// Concatenation has no subtracted part, so callers that treat every plus node alike get an
		/// empty sequence.
		/// </summary>
		public System.Collections.Generic.IEnumerable<OptExprBase> GetNegative()
		{
			return new OptExprBase[0];
		}
		
		public override System.Collections.Generic.IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
		{
			return Positive.SelectMany(a=>a.GetVarNames(nn,ns,no));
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
		
		internal void Calc()
		{
			
			{
				
				// Null operand results add nothing and doubles are formatted with nfi, so results
				// 1 and "x" give "1x".
				var res=new System.Text.StringBuilder();
            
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
		}
		///<inheritdoc />
		public override Action GetCalc()
		{
			// Operand calculations run before Calc, so their results are ready when it reads them.
			Action res=null;
			foreach(var op in Positive)
				res+=op.GetCalc();
			res+=Calc;
			return res;
		}

		public override string ToString ()
		{
			return $"[ {string.Join("+",Positive)} ]";
		}
		
	}
}
