/*
 * Represents a concatenation whose operands are all string-typed expressions; OptSOPlusExpr
 * converts into this form once every operand is string-typed or literal. Optimize optimizes each
 * operand and folds literals the same way OptSOPlusExpr does, but reads each operand's res field
 * directly. Openup splices the operands of nested string-typed sums into the list, passing each
 * through OptExprBase.AsStrExpr and an as-cast to OptSExprBase. GetCalc runs every operand
 * calculation before Calc, which concatenates their res values in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ExprParser
{
	public class OptSSPlusExpr:OptSExprBase,IOptPlusExpr,IOptExpr
	{
		
		public System.Collections.Generic.List<OptSExprBase> Positive;
		
		public OptSSPlusExpr() {InitializePositive();}
		public void InitializePositive()
		{Positive=new System.Collections.Generic.List<OptSExprBase>();}
		
		#region Transforms
		/// <summary>
		/// Results are stored through an as-cast to OptSExprBase, so every transform applied here
		/// must keep the operands string-typed.
		/// </summary>
		internal IOptExpr TransformAllSubExprs(Func<IOptExpr,IOptExpr> f)
		{
			
					for(var i=0;i<Positive.Count;i++)
						Positive[i]=f(Positive[i]) as OptSExprBase;

			return this;
		}
		
		#region Optimize
		
		/// <inheritdoc />
		public override IOptExpr Optimize()
		{ 
			// Each operand is optimized, opened up and optimized again, as in the other plus
			// nodes.
			this.TransformAllSubExprs(a=>a.Optimize().Openup().Optimize());
			
			var literalCount=Positive.Count(a=>a is IOptLiteralExpr);
			if(literalCount==Positive.Count)
			{
				//Все операнды являются константами типа string или double
				//Так что сворачиваем их в одну строку и this возвращоем как литерал string
				var strings=new System.Text.StringBuilder();
				// Literal values are read from the res field, so literals "a" and "b" fold into
				// the single literal "ab".
				foreach(var o in Positive)
					strings.Append(o.res);
				return new OptSLiteralExpr(strings.ToString());
				
			}
			else if(literalCount<2)
			{
				//Сворачивать операдны нечего. Только один или ноль операндов - литералы.
				return this;
			}
			else
			{
				//Сворачиваем подряд идущие операнды - константы - в одну строку
				var new_plus=new OptSSPlusExpr();
				// Adjacent literals merge into one, and empty merged strings are dropped: x, "a",
				// "b", y becomes x, "ab", y.
				var strings=new System.Text.StringBuilder();
				var open_strings=false;
				foreach(OptSExprBase o in Positive)
					if(o is IOptLiteralExpr)
				{
					open_strings=true;
					strings.Append(o.res);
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
				// Flushes a run of literals that reaches the end of the list, so trailing literals
				// are kept.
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
		
		public System.Collections.Generic.IEnumerable<OptExprBase> GetPositive()
		{
			return Positive.Cast<OptExprBase>();
		}
		public System.Collections.Generic.IEnumerable<OptExprBase> GetNegative()
		{
			return new OptExprBase[0];
		}
		#endregion Transforms
		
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
		
		public override IOptExpr Openup()
		{
			this.TransformAllSubExprs(a=>a.Openup());
			
			
			// Only nested plus nodes that are string-typed are spliced in; every other operand
			// stays as a single entry.
			if(Positive.Any(a=>a is IOptPlusExpr && a is OptSExprBase))
			{
				var res=new OptSSPlusExpr();
				
				
				foreach(var o in Positive)
				{
					if(o is OptSExprBase && o is IOptPlusExpr ip)
						res.Positive.AddRange(ip.GetPositive().Select(a=>OptExprBase.AsStrExpr(a) as OptSExprBase));
					else
						res.Positive.Add(o);
				}
				return res;
			}
			
			return this;
		}
		
		internal void Calc()
		{
// Starting from an empty string means an empty operand list yields "", and each operand's res is
// then appended in list order.
res="";
for(var i=0;i<Positive.Count;i++)
res+=Positive[i].res;
		}
		///<inheritdoc />
		public override Action GetCalc()
		{
			// Operand calculations are chained before Calc, so every res it concatenates is
			// current.
			Action res=null;
			foreach(var op in Positive)
				res+=op.GetCalc();
			res+=Calc;//для этого должен быть объявлен метод Calc
			return res;
		}

		public override string ToString ()
		{
			return $"( [{string.Join("+",Positive)}] )";
		}
		
	}
}
