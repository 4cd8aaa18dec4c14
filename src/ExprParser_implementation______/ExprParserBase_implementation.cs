/*
 * Supplies position tracking for splitting expression text, and the built-in functions that live
 * in optimized trees. CoordTracker closes and opens ranges over a shared counter, and
 * SimpleExprBuilder turns each range back into an expression paired with its operation. Each
 * function class sets its name and checks its arguments at construction, folds into a literal or
 * into its argument when optimizing allows, and adds its own Calc after the argument calculators
 * so it reads their fresh results.
 */
using System;
using System.Collections.Generic;
using ExprParser;


namespace ExprParser_implementation______
{
	#region ExprCoord
	/// <summary>
	/// One stretch of text between operators: the operation that opened it, plus its start and end
	/// indexes.
	/// </summary>
	public struct ExprCoord
	{
		public ArithOp Operation;
		public int StartIndex;
		public int EndIndex;
	}
	#endregion
	
	/// <summary>
	/// Holds a position inside a reference type so that several objects can share one value.
	/// </summary>
	public class CoordCounter
	{
	public int Value = 0;
	public CoordCounter(int _value) {
	{
		this.Value=_value;
	}
	}
	protected internal CoordCounter() {}
	}
	
	
	
	
	#region CoordTracker
	/// <summary>
	/// Counter and Coords start null and must be set before AddCoord runs.
	/// </summary>
	public class CoordTracker
	{
	public CoordCounter Counter = default(CoordCounter);
	public List<ExprCoord> Coords = default(List<ExprCoord>);
	public ExprCoord curr = default(ExprCoord);
	public CoordTracker() {
	}
	public void AddCoord(ArithOp Op)
	{
		// Ends the open range just before the current position, which the new operator occupies.
		// With Counter at 5, the stored range ends at 4, Counter moves to 6 and the next range
		// starts at 6, skipping 5. curr is a struct, so the list keeps a copy that later changes
		// to curr leave alone.
		curr.EndIndex = Counter.Value-1;
		Coords.Add(curr);
		Counter.Value++;
		curr.StartIndex = Counter.Value;
		curr.Operation=Op;
	}
	}
	#endregion
	
	public class SimpleExprBuilder
	{
	public string text = "";
	public void InitText() {
		if (string.IsNullOrEmpty(text)) text = "";
	}
	public SimpleExprBuilder(string _text) {
		InitText();
		{
			text = _text;
		}
	}
	/// <summary>
	/// Pairs the range's operation with the expression that GetSimpleExpr builds from text over
	/// that range.
	/// </summary>
	public System.Tuple<ArithOp,Expr> BuildExpr(ExprCoord cur)
	{
		return Tuple.Create(cur.Operation, ExprParser_implementation______.GetSimpleExpr(text,cur));
	}
	protected internal SimpleExprBuilder() {InitText();}
	}
	
	#region OptNFunc
	
	#region Length
	/// <summary>
	/// Length(s) gives the length of a string.
	/// </summary>
	public class OptFunc_Length : OptNFuncExpr
	{
		public override Type[] GetTps()
		{
			return new[]{ typeof(string) };
		}
		
		public override void CheckParams()
		{
			CheckParamsBase();
		}
		
		#region constr
		public OptFunc_Length(OptExprBase[] par)
		{
			this.par = par;
			this.name = "Length";
			// Checking in the constructor makes a wrong argument count, or an argument already
			// known to be non-string, fail as soon as the node is built.
			CheckParams();
		}
		
		
		protected internal OptFunc_Length(){}
		#endregion constr
		
		public void Calc()
		{
			var p0 = par[0].GetRes();
			
			// Calc runs after the argument calculators, so GetRes holds this run's value; an
			// argument typed only as object at bind time is type-checked here.
			if (p0 is string) 
				res = (p0 as string).Length;
			else throw new InvalidFuncParamTypesException(this, name, 0, typeof(string), p0?.GetType());
		}
		
		public override Action GetCalc()
		{
			return base.GetCalc() + new Action(Calc);
		}
		
	}
	#endregion
	
	#region Num
	public class OptFunc_Num : OptNFuncExpr
	{
		public override Type[] GetTps()
		{
			return new[]{ typeof(string) };
		}
		
		public override void CheckParams()
		{
			CheckParamsBase();
		}
		
		#region constr
		public OptFunc_Num(OptExprBase[] par)
		{
			this.par = par;
			this.name = "Num";
			CheckParams();
		}
		
		
		protected internal OptFunc_Num(){}
		#endregion constr
		
		public void Calc()
		{
			var p0 = par[0].GetRes();
			
			// Num parses the string with TryStrToFloat straight into res; a non-string value or
			// one that fails to parse throws.
			if (!((p0 is string)
			&&PABCSystem.PABCSystem.TryStrToFloat(p0 as string, ref res)))
			throw new InvalidFuncParamTypesException(this, name, 0, typeof(string), p0?.GetType());
		}
		public override Action GetCalc()
		{
			return base.GetCalc() + new Action(Calc);
		}
		
	}
	#endregion
	
	#region Ord
	public class OptFunc_Ord : OptNFuncExpr
	{
		public override Type[] GetTps()
		{
			return new[]{ typeof(string) };
		}
		
		public override void CheckParams()
		{
			CheckParamsBase();
		}
		
		#region constr
		public OptFunc_Ord(OptExprBase[] par)
		{
			this.par = par;
			this.name = "Ord";
			CheckParams();
		}
		
		
		protected internal OptFunc_Ord(){}
		#endregion constr
		
		public void Calc()
		{
			var p0 = par[0].GetRes();
			
			
			
			// Ord takes a one-character string and gives its character code, so "A" gives 65; a
			// string of any other length, or a non-string, throws.
			if ((p0 is string)
			&& ((p0 as string).Length==1))
				res = (p0 as string)[0];
			else throw new InvalidFuncParamTypesException(this, name, 0, typeof(string), p0?.GetType());
		}
		public override Action GetCalc()
		{
			return base.GetCalc() + new Action(Calc);
		}
		
	}
	#endregion
	
	#region DeflyNum
	/// <summary>
	/// Forces a value to be numeric. ifnot runs when the argument is string-valued, or when it
	/// yields something other than a number or null; if no handler is passed in, it throws
	/// ExpectedNumValueException.
	/// </summary>
	public class OptFunc_DeflyNum : OptNFuncExpr
	{
		internal Action ifnot = default(Action);
		
		internal void DefaultIfNot()
		{
			
			throw new ExpectedNumValueException(this);
		}
		
		public override void CheckParams()
		{
			
			if (!(
			(par.Length==1)))
			throw new InvalidFuncParamCountException(this, name, 1, par.Length);
			// A string-valued argument can never give a number, so it goes to ifnot now rather
			// than at run time.
			if (par[0] is OptSExprBase) 
				ifnot();
		}
		
		#region constr
		public OptFunc_DeflyNum(OptExprBase[] par, FallbackActionHolder ifnot)
		{
			this.par = par;
			this.name = "DeflyNum";
			this.ifnot = new Action((ifnot ?? new FallbackActionHolder(DefaultIfNot)).Invoke);
			CheckParams();
		}
		
		
		protected internal OptFunc_DeflyNum(){}
		#endregion constr
		
		public override Type[] GetTps()
		{
			return new[]{ typeof(object) };
		}
		
		#region Optimisation
		public override IOptExpr Optimize()
		{
			IOptExpr res;
			
			CheckParams();
			par[0] = par[0].Optimize().Openup().Optimize() as OptExprBase;
			
			// Checked again because optimizing may have turned the argument into a string-valued
			// node.
			CheckParams();
			
			// An argument that is already number-valued replaces this node outright; a literal of
			// another kind folds into its number, or into 0 when it holds no number.
			if (par[0] is OptNExprBase)
				res = par[0];
			else
			if (par[0] is IOptLiteralExpr)
			{
				var d = par[0].GetRes();
				if (d is double)
					return new OptNLiteralExpr((double) d);
				else return new OptNLiteralExpr(0);
			}
			
			else
			res = this;
			
			return res;
		}
		#endregion
		
		public void Calc()
		{
			var p0 = par[0].GetRes();
			
			// Null counts as 0, matching the literal case in Optimize.
			if (p0 is double) 
				res = (double) p0;
			else if (p0==null)
			res = 0;
			else
				ifnot();
		}
		
		public override Action GetCalc()
		{
			return base.GetCalc() + new Action(Calc);
		}
		
	}
	#endregion
	
	#endregion
	
	#region OptSFunc
	
	#region Str
	/// <summary>
	/// Str(x) turns a value into a string.
	/// </summary>
	public class OptFunc_Str : OptSFuncExpr
	{
		public override Type[] GetTps()
		{
			return new[]{ typeof(object) };
		}
		
		public override void CheckParams()
		{
			
			if (!(
			(Arguments.Length==1)))
			throw new InvalidFuncParamCountException(this, name, 1, Arguments.Length);
		}
		
		#region constr
		public OptFunc_Str(OptExprBase[] par)
		{
			this.Arguments = par;
			this.name = "Str";
			CheckParams();
		}
		
		
		protected internal OptFunc_Str(){}
		#endregion constr
		
		#region Optimisation
		public override IOptExpr Optimize()
		{
			IOptExpr res;
			
			CheckParams();
			Arguments[0] = Arguments[0].Optimize().Openup().Optimize() as OptExprBase;
			
			// A string-valued argument replaces this node; a number literal folds into its text
			// formatted with OptExprBase.nfi, and any other literal into the empty string.
			if (Arguments[0] is OptSExprBase) 
				res = Arguments[0];
			else
			if (Arguments[0] is IOptLiteralExpr)
			{
				var d = Arguments[0].GetRes();
				if (d is double vv)
					return new OptSLiteralExpr(vv.ToString(OptExprBase.nfi));
				else return new OptSLiteralExpr("");
			}
			
			else
			res = this;
			
			return res;
		}
		#endregion
		
		public void Calc()
		{
			var p0 = Arguments[0].GetRes();
			// Numbers are formatted with OptExprBase.nfi as in Optimize, null gives the empty
			// string, and any other value is taken as a string.
			if (p0 is double v)
			{
				res = v.ToString(OptExprBase.nfi);
			}
			else if (p0==null) res = ""; else res = p0 as string;
		}
		public override Action GetCalc()
		{
			return base.GetCalc() + new Action(Calc);
		}
		
	}
	#endregion
	
	#endregion
}
