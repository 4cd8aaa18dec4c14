/*
 * Turns parsed expressions into trees of typed nodes that can be simplified once and then run many
 * times. Function nodes hold argument arrays and pass each rewrite down to them: binding,
 * unbinding, opening up and optimizing. Variable nodes are either name-only or bound to a slot in
 * a shared value array. A wrapper owns those arrays; Optimize or FinalOptimize unbinds the tree,
 * regroups its names, rebinds it to fresh arrays and folds constants. StartCalc then copies caller
 * values into the slots and runs one combined delegate that sets each node's res, arguments first,
 * and the result is read back from the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExprParser
{
	#region OptSFuncExpr
	/// <summary>
	/// String-valued function base whose arguments are in Arguments; derived types supply GetTps
	/// and CheckParams and append their own Calc to GetCalc.
	/// </summary>
	public abstract class OptSFuncExpr : OptSExprBase, IOptFuncExpr
	{
		public OptExprBase[] Arguments = default(OptExprBase[]);
		public string name = "";
		
		public abstract Type[] GetTps();
		public abstract void CheckParams();
		
		public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
		{
			return Enumerable.SelectMany(Arguments, a => a.GetVarNames(nn, ns, no));
		}
		
		/// <summary>
		/// Replaces each argument in place with f's result and returns this same node, so the tree
		/// is rewritten rather than copied; a result that is not an OptExprBase becomes null in the
		/// array.
		/// </summary>
		internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
		{
			for (var i = 0; i < Arguments.Length; i++)
				Arguments[i] = f(Arguments[i]) as OptExprBase;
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
		
		public IOptExpr OptimizeFully(IOptExpr a)
		{
			return a.Optimize().Openup().Optimize();
		}
		
		public bool IsLiteral(OptExprBase a)
		{
			return a is IOptLiteralExpr;
		}
		
		#region GetCalc
		/// <summary>
		/// Chains the argument calculators into one multicast delegate, left to right. With no
		/// arguments, Delegate.Combine gets an empty array and returns null, and a derived GetCalc
		/// adding its Calc to that null gets Calc alone.
		/// </summary>
		public override Action GetCalc()
		{
			return Delegate.Combine(PABCSystem_implementation______.PABCSystem_implementation______.ConvertAll(Arguments, a => a.GetCalc() as Delegate)) as Action;
		}
		#endregion

		
		
		
		#region Optimize
		public override IOptExpr Optimize()
		{
			// Arguments are simplified first so the literal test below sees their folded forms;
			// CheckParams then runs on the rewritten arguments.
			TransformAllSubExprs(a => a.Optimize().Openup().Optimize());
			
			CheckParams();
			
			// When every argument is a literal, including the case of no arguments, the function
			// runs once now and a string literal replaces it. Running GetCalc sets this.res, which
			// is copied across.
			if (Arguments.All(a=>a is IOptLiteralExpr))
			{
				var r = new OptSLiteralExpr();
				GetCalc()();
				r.res = this.res;
				return r;
			}
			
			return this;
		}
		#endregion
		
		public override string ToString()
		{
			return $"{name}({PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(Arguments, ",")})";
		}
	}
	#endregion
	
	#region OptNFuncExpr
	/// <summary>
	/// Base for number-valued built-in functions, the numeric counterpart of OptSFuncExpr: its
	/// arguments are in par.
	/// </summary>
	public abstract class OptNFuncExpr : OptNExprBase, IOptFuncExpr
	{
		public OptExprBase[] par = default(OptExprBase[]);
		public string name = "";
		
		/// <summary>
		/// Expected argument types in order; typeof(object) accepts any.
		/// </summary>
		public abstract Type[] GetTps();
		public abstract void CheckParams();
		
		/// <summary>
		/// The argument count must match GetTps; an argument whose type is already known must be
		/// the one asked for. typeof(object), asked or known, is checked by Calc at run time.
		/// </summary>
		public void CheckParamsBase()
		{
			var tps = GetTps();
			if (par.Length != tps.Length)
				throw new InvalidFuncParamCountException(this, name, tps.Length, par.Length);
			for (var i = 0; i < tps.Length; i++)
			{
				var t = par[i].GetResType();
				// For Length, tps is [string]: an argument whose known type is double throws here,
				// while one typed object passes and is checked by Calc at run time.
				if (tps[i] != typeof(object) && t != typeof(object) && t != tps[i])
					throw new InvalidFuncParamTypesException(this, name, i, tps[i], t);
			}
		}
		
		public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
		{
			return par.SelectMany(a => a.GetVarNames(nn, ns, no));
		}
		
		internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
		{
			for (var i = 0; i < par.Length; i++)
				par[i] = f(par[i]) as OptExprBase;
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
		/// Runs the argument calculators, left to right; derived functions append their own Calc.
		/// </summary>
		public override Action GetCalc()
		{
			return Delegate.Combine(PABCSystem_implementation______.PABCSystem_implementation______.ConvertAll(par, a => a.GetCalc() as Delegate)) as Action;
		}
		
		/// <summary>
		/// With every argument a literal the function runs once now and a number literal takes
		/// its place.
		/// </summary>
		public override IOptExpr Optimize()
		{
			TransformAllSubExprs(a => a.Optimize().Openup().Optimize());
			CheckParams();
			if (par.All(a => a is IOptLiteralExpr))
			{
				// GetCalc here is the derived one, so running it executes the arguments and then
				// the function's own Calc, leaving the result in res.
				GetCalc()();
				return new OptNLiteralExpr(res);
			}
			return this;
		}
		
		public override string ToString()
		{
			return $"{name}({PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(par, ",")})";
		}
	}
	#endregion
	
	#region UnOptVarExpr
	/// <summary>
	/// Variable known only by its name, produced when a tree is unbound from its arrays; it prints
	/// as obj_var[?] until bound again.
	/// </summary>
	public class UnOptVarExpr : OptOExprBase, IOptVarExpr
	{
		public string name = "";
		
		
		
		#region Constructors
		public UnOptVarExpr(string name)
		{
			this.name=name;
		}
		#endregion
		public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
		{
			return new[]{ name };
		}
		
		/// <summary>
		/// Binds by name, checking nn before ns, so a name in both lists becomes a number slot; any
		/// name in neither becomes an object slot, indexed by its place in no.
		/// </summary>
		public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
		{
			IOptExpr r;
			
			if (nn.Contains(name))
			{
				r = new OptNVarExpr { source = sn, id = PABCSystem_implementation______.PABCSystem_implementation______.IndexOf(nn, name) };
			}
			else
			if (ns.Contains(name))
			{
				r = new OptSVarExpr { source = ss, id = PABCSystem_implementation______.PABCSystem_implementation______.IndexOf(ns, name) };
			}
			else
			{
				r = new OptOVarExpr { source = so, id = PABCSystem_implementation______.PABCSystem_implementation______.IndexOf(no, name) };
			}
			
			return r;
		}
		
		/// <summary>
		/// Like FixVarExprs, but a name in none of the three lists becomes a null literal instead
		/// of an object slot.
		/// </summary>
		public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
		{
			IOptExpr r;
			
			if (nn.Contains(name))
			{
				r = new OptNVarExpr { source = sn, id = PABCSystem_implementation______.PABCSystem_implementation______.IndexOf(nn, name) };
			}
			else
			if (ns.Contains(name))
			{
				r = new OptSVarExpr { source = ss, id = PABCSystem_implementation______.PABCSystem_implementation______.IndexOf(ns, name) };
			}
			else
			if (no.Contains(name))
			{
				r = new OptOVarExpr { source = so, id = PABCSystem_implementation______.PABCSystem_implementation______.IndexOf(no, name) };
			}
			else
			{
				r = new OptNullLiteralExpr();
			}
			
			return r;
		}
		
		 protected internal UnOptVarExpr()
		 {
			
		 }
		public override string ToString()
		{
			return "obj_var[?]";
		}
	}
	#endregion
	
	#region OptNVarExpr
	/// <summary>
	/// Number variable bound to slot id of a shared array. Calc reads source[id] on each run, so it
	/// sees whatever the wrapper wrote into that array before the run.
	/// </summary>
	public class OptNVarExpr : OptNExprBase, IOptVarExpr
	{
		public double[] source = default(double[]);
		public int id = 0;
		
		
		
		#region Constructors
		public OptNVarExpr()
		{
			
		}
		#endregion
		
		public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
		{
			
			// id indexes both source and the name array, so the two must stay aligned: nn[id] names
			// the value at sn[id].
			return new[]{ nn[id] };
		}
		
		public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
		{
			
			// Unbinding turns the slot back into its name, looked up in nn by id. Since the
			// name-only node is object-typed, it is passed through AsDefinitelyNumExpr with null
			// as the second argument.
			var res = new UnOptVarExpr(nn[id]);
			
			return OptExprBase.AsDefinitelyNumExpr(res, null);
		}
		
		#region Calc
		public void Calc()
		{
			res = source[id];
		}
		
		public override Action GetCalc()
		{
			return new Action(Calc);
		}
		
		#endregion
		public override string ToString()
		{
			return $"num_var[{id}]";
		}
	}
	#endregion
	
	#region OptSVarExpr
	/// <summary>
	/// String counterpart of OptNVarExpr: slot id of a shared string array, unbound through
	/// AsStrExpr.
	/// </summary>
	public class OptSVarExpr : OptSExprBase, IOptVarExpr
	{
		public string[] source = default(string[]);
		public int id = 0;
		
		
		
		#region Constructors
		public OptSVarExpr()
		{
			
		}
		#endregion
		public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
		{
			
			return new[]{ ns[id] };
		}
		
		public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
		{
			
			var res = new UnOptVarExpr(ns[id]);
			
			return OptExprBase.AsStrExpr(res);
		}
		
		#region Calc
		public void Calc()
		{
			res = source[id];
		}
		
		public override Action GetCalc()
		{
			return new Action(Calc);
		}
		
		#endregion
		public override string ToString()
		{
			return $"str_var[{id}]";
		}
	}
	#endregion
	
	#region OptOVarExpr
	/// <summary>
	/// Object slot; unbinding returns the bare name node with no wrapping, since both are
	/// object-typed.
	/// </summary>
	public class OptOVarExpr : OptOExprBase, IOptVarExpr
	{
		public object[] source = default(object[]);
		public int id = 0;
		
		
		
		#region Constructors
		public OptOVarExpr()
		{
			
		}
		#endregion
		public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
		{
			
			return new[]{ no[id] };
		}
		
		public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
		{
			return new UnOptVarExpr(no[id]);
		}
		
		#region Calc
		public void Calc()
		{
			res = source[id];
		}
		
		public override Action GetCalc()
		{
			return new Action(Calc);
		}
		
		#endregion
		public override string ToString()
		{
			return $"obj_var[{id}]";
		}
	}
	#endregion
	
	#region OptimizatorExternals
	#region OptExpr
	/// <summary>
	/// Owns the value arrays that a bound tree reads from, with parallel name arrays:
	/// n_vars_names[i] names n_vars[i], and likewise for strings and objects. MainCalcProc is the
	/// tree's combined calculator, rebuilt by each optimize pass.
	/// </summary>
	public abstract class OptExprWrapper : IExpr
	{
		public string[] n_vars_names = default(string[]);
		public string[] s_vars_names = default(string[]);
		public string[] o_vars_names = default(string[]);
		public double[] n_vars = default(double[]);
		public string[] s_vars = default(string[]);
		public object[] o_vars = default(object[]);
		public CalcDelegate MainCalcProc = default(CalcDelegate);
		
		public abstract OptExprBase GetMain();
		
		public abstract void Optimize(List<string> nvn, List<string> svn);
		public abstract void FinalOptimize(List<string> nvn, List<string> svn);
		
		public abstract object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars);
		
		public static OptExprWrapper FromExpr(Expr e, List<string> n_vars_names, List<string> s_vars_names, Func<OptExprBase, OptExprBase> conv)
		{
			return ExprParser_implementation______.OptConverter.GetOptExprWrapper(e, n_vars_names, s_vars_names, conv);
		}
		
		#region OptBase
		/// <summary>
		/// Rebuilds the tree me for a new split of variable names: nvn lists names to treat as
		/// numbers, svn those to treat as strings, and all others become objects. It returns the
		/// rebuilt root, which the caller stores as Main.
		/// </summary>
		protected internal OptExprBase OptBase(OptExprBase me, List<string> nvn, List<string> svn)
		{
			OptExprBase r;
			
			// Unbinds with the current name arrays first, so the variables go back to name-only
			// nodes before the new grouping is made.
			var Opted = me.UnFixVarExprs(n_vars_names, s_vars_names, o_vars_names);
			
			var n_vars_names_ls = new List<string>();
			var s_vars_names_ls = new List<string>();
			var o_vars_names_ls = new List<string>();
			
			// Name-only variables ignore the arrays passed to GetVarNames, so nulls are enough
			// here. A name used twice, as in x+x, is added twice, giving one slot per occurrence;
			// StartCalc fills every slot by name, so the duplicates get the same value.
			foreach (var name in Opted.GetVarNames(null, null, null))
			{
				if (nvn.Contains(name))
					n_vars_names_ls.Add(name);
				else
				if (svn.Contains(name))
					s_vars_names_ls.Add(name);
				else
					o_vars_names_ls.Add(name);
			}
			
			// Fresh arrays start at 0.0, the empty string and null, one slot per collected name.
			var n_vars_new = PABCSystem.PABCSystem.ArrFill(n_vars_names_ls.Count, 0.0);
			var s_vars_new = PABCSystem.PABCSystem.ArrFill(s_vars_names_ls.Count, "");
			var o_vars_new = PABCSystem.PABCSystem.ArrFill<object>(o_vars_names_ls.Count, null);
			
			var n_vars_names_new = n_vars_names_ls.ToArray();
			var s_vars_names_new = s_vars_names_ls.ToArray();
			var o_vars_names_new = o_vars_names_ls.ToArray();
			
			// Rebinding gives each variable node a reference to the new arrays, which is how
			// StartCalc's writes reach them; the chain after it folds constants.
			Opted = Opted.
				FixVarExprs(n_vars_new, s_vars_new, o_vars_new, n_vars_names_new, s_vars_names_new, o_vars_names_new).
				Optimize().Openup().Optimize();
			
			r = Opted as OptExprBase;
			
			// The names and arrays are replaced only after the rebuild succeeds, keeping them
			// consistent with the nodes' source references.
			n_vars_names = n_vars_names_new;
			s_vars_names = s_vars_names_new;
			o_vars_names = o_vars_names_new;
			
			n_vars = n_vars_new;
			s_vars = s_vars_new;
			o_vars = o_vars_new;
			
			
			
			// When the tree yields no calculator, MainCalcProc stays null and StartCalc skips the
			// run.
			MainCalcProc = Opted.GetCalc()==null?null:new CalcDelegate(Opted.GetCalc().Invoke);
			
			return r;
		}
		#endregion OptBase
		
		#region FinalOptBase
		/// <summary>
		/// Same steps as OptBase, but binds with FinalFixVarExprs, under which a name in none of
		/// the lists becomes a null literal.
		/// </summary>
		protected internal OptExprBase FinalOptBase(OptExprBase me, List<string> nvn, List<string> svn)
		{
			OptExprBase r;
			
			var Opted = me.UnFixVarExprs(n_vars_names, s_vars_names, o_vars_names);
			
			var n_vars_names_ls = new List<string>();
			var s_vars_names_ls = new List<string>();
			var o_vars_names_ls = new List<string>();
			
			foreach (var name in Opted.GetVarNames(null, null, null))
			{
				if (nvn.Contains(name))
					n_vars_names_ls.Add(name);
				else
				if (svn.Contains(name))
					s_vars_names_ls.Add(name);
				else
					o_vars_names_ls.Add(name);
			}
			
			var n_vars_new = PABCSystem.PABCSystem.ArrFill(n_vars_names_ls.Count,0.0);
			var s_vars_new = PABCSystem.PABCSystem.ArrFill(s_vars_names_ls.Count,"");
			var o_vars_new = PABCSystem.PABCSystem.ArrFill<object>(o_vars_names_ls.Count, null);
			
			var n_vars_names_new = n_vars_names_ls.ToArray();
			var s_vars_names_new = s_vars_names_ls.ToArray();
			var o_vars_names_new = o_vars_names_ls.ToArray();
			
			Opted = Opted.
				FinalFixVarExprs(n_vars_new, s_vars_new, o_vars_new, n_vars_names_new, s_vars_names_new, o_vars_names_new).
				Optimize().Openup().Optimize();
			
			r = Opted as OptExprBase;
			
			n_vars_names = n_vars_names_new;
			s_vars_names = s_vars_names_new;
			o_vars_names = o_vars_names_new;
			
			n_vars = n_vars_new;
			s_vars = s_vars_new;
			o_vars = o_vars_new;
			
			
			
			MainCalcProc = Opted.GetCalc()==null?null:new CalcDelegate(Opted.GetCalc().Invoke);
			
			return r;
		}
		#endregion FinalOptBase
		
		#region StartCalc
		/// <summary>
		/// Copies caller values into the slots by name, then runs the combined calculator, which
		/// leaves the results in the nodes' res fields for the caller to read. A missing number
		/// becomes 0.0 and a missing string the empty string.
		/// </summary>
		protected internal void StartCalc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars)
		{
			for (int i = 0; i < n_vars_names.Length; i++)
			{
				var name = n_vars_names[i];
				
				if (n_vars.ContainsKey(name))
					this.n_vars[i] = n_vars[name];
				else	
					this.n_vars[i] = 0.0;
				
			}
			for (int i = 0; i < s_vars_names.Length; i++)
			{
				var name = s_vars_names[i];
				
				if (s_vars.ContainsKey(name))
					this.s_vars[i] = s_vars[name];
				else	
					this.s_vars[i] = "";
				
			}
			// An object slot takes the number if its name is in n_vars, else the string from
			// s_vars, else null; for example, with n_vars holding a = 2, slot a holds a boxed 2.0.
			for (int i = 0; i < o_vars_names.Length; i++)
			{
				var name = o_vars_names[i];
				
				if (n_vars.ContainsKey(name))
					o_vars[i] = n_vars[name];
				else
				if (s_vars.ContainsKey(name))
					o_vars[i] = s_vars[name];
				else	
					o_vars[i] = null;
				
			}
			if(MainCalcProc!=null) MainCalcProc();
		}
		#endregion StartCalc
		
	}
	#endregion OptExpr
	
	#region ONExpr
	/// <summary>
	/// Wrapper for a number-valued root. CalcN runs StartCalc and reads Main.res, so each call
	/// overwrites the previous result.
	/// </summary>
	public class OptNExprWrapper : OptExprWrapper
	{
		
		public OptNExprBase Main = default(OptNExprBase);
		
		public override OptExprBase GetMain()
		{
			return Main;
		}
		
		public override void Optimize(List<string> nvn, List<string> svn)
		{
			
			Main = OptBase(Main, nvn, svn) as OptNExprBase;
			
		}
		
		public override void FinalOptimize(List<string> nvn, List<string> svn)
		{
			
			Main = FinalOptBase(Main, nvn, svn) as OptNExprBase;
			
		}
		
		#region constr
		public double CalcN(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars)
		{
			StartCalc(n_vars, s_vars);
			return Main.res;
		}
		
		public override object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars)
		{
			return CalcN(n_vars, s_vars);
		}
		
		protected internal OptNExprWrapper(){}
		public OptNExprWrapper(OptNExprBase Main)
		{
			this.Main = Main;
		}
		#endregion constr
		
		public override string ToString()
		{
			return $"{Main}";
		}
	}
	#endregion
	
	#region OSExpr
	/// <summary>
	/// String-valued counterpart, read back through Main.res.
	/// </summary>
	public class OptSExprWrapper : OptExprWrapper
	{
		
		public OptSExprBase Main = default(OptSExprBase);
		
		public override OptExprBase GetMain()
		{
			return Main;
		}
		
		public override void Optimize(List<string> nvn, List<string> svn)
		{
			
			Main = OptBase(Main, nvn, svn) as OptSExprBase;
			
		}
		
		public override void FinalOptimize(List<string> nvn, List<string> svn)
		{
			
			Main = FinalOptBase(Main, nvn, svn) as OptSExprBase;
			
		}
		
		#region constr
		public string CalcS(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars)
		{
			string res = "";
			StartCalc(n_vars, s_vars);
			res = Main.res;
			return res;
		}
		
		public override object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars)
		{
			return CalcS(n_vars, s_vars);
		}
		protected internal OptSExprWrapper(){}
		public OptSExprWrapper(OptSExprBase Main)
		{
			this.Main = Main;
		}
		#endregion constr
		
		public override string ToString()
		{
			return $"{Main}";
		}
		
	}
	#endregion
	
	#region OOExpr
	/// <summary>
	/// Wrapper whose root may be any node kind; its result is read with GetRes.
	/// </summary>
	public class OptOExprWrapper : OptExprWrapper
	{
		
		public OptExprBase Main = default(OptExprBase);
		
		public override OptExprBase GetMain()
		{
			return Main;
		}
		
		public override void Optimize(List<string> nvn, List<string> svn)
		{
			
			Main = OptBase(Main, nvn, svn);
			
		}
		
		public override void FinalOptimize(List<string> nvn, List<string> svn)
		{
			
			Main = FinalOptBase(Main, nvn, svn);
			
		}
		
		#region constr
		public override object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars)
		{
			StartCalc(n_vars, s_vars);
			return Main.GetRes();
		}
		
		
		
		protected internal OptOExprWrapper(){}
		public OptOExprWrapper(OptOExprBase Main)
		{
			this.Main = Main;
		}
		#endregion constr
		
		public override string ToString()
		{
			return $"{Main}";
		}
	}
	#endregion
	#endregion
}
