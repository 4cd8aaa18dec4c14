using System;
using System.Collections.Generic;

namespace ExprParser
{
	/// <summary>
	/// Anything that gives a value from the numeric and text variables.
	/// </summary>
	public interface IExpr
	{
		object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars);
	}
	
	/// <summary>
	/// A node of the optimizable tree; every Opt* node overrides these.
	/// </summary>
	public interface IOptExpr
	{
		IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no);
		IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no);
		IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no);
		IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no);
		IOptExpr Openup();
		IOptExpr Optimize();
		Action GetCalc();
		object GetRes();
	}
	
	public interface IOptLiteralExpr : IOptExpr { }
	
	public interface IOptVarExpr : IOptExpr { }
	
	public interface IOptFuncExpr : IOptExpr { }
	
	public interface IOptPowExpr : IOptExpr { }
	
	public interface IOptPlusExpr : IOptExpr
	{
		IEnumerable<OptExprBase> GetPositive();
		IEnumerable<OptExprBase> GetNegative();
	}
	
	public interface IOptMltExpr : IOptExpr
	{
		bool AnyNegative();
		IEnumerable<OptExprBase> GetPositive();
		IEnumerable<OptExprBase> GetNegative();
	}
	
	public delegate void CalcDelegate();
}
