using System;
using System.Collections.Generic;
using System.Globalization;
using ExprParser;

namespace ExprParser_implementation______
{
	/// <summary>
	/// The operator written before a segment; none for the first one.
	/// </summary>
	public enum ArithOp { none, plus, minus, mlt, divide, pow }
	
	public delegate void OpAccumulator(ArithOp Op);
	
	public delegate void FallbackActionHolder();
	
	public static class ExprParser_implementation______
	{
		/// <summary>
		/// The 1-based position of the ch that closes what opened just before pos: for '"' the next
		/// quote, for ')' the matching bracket, nested brackets and quoted text skipped. When there
		/// is none, a position past the end of the text.
		/// </summary>
		public static int FindNext(string text, int pos, char ch)
		{
			var depth = 0;
			for (var i = pos; i <= text.Length; i++)
			{
				var c = text[i - 1];
				if (ch == '"')
				{
					if (c == '"') return i;
				}
				else if (c == '"')
					i = FindNext(text, i + 1, '"');
				else if (c == '(')
					depth++;
				else if (c == ch)
				{
					if (depth == 0) return i;
					depth--;
				}
			}
			return text.Length + 1;
		}
		
		static bool IsNameChar(char c)
		{
			return PABCSystem_implementation______.PABCSystem_implementation______.IsLetter(c) || PABCSystem_implementation______.PABCSystem_implementation______.IsDigit(c) || c == '_';
		}
		
		/// <summary>
		/// Builds the operand from StartIndex to EndIndex (1-based, inclusive): a quoted text, a
		/// number, a variable name, a function call or a bracketed expression.
		/// </summary>
		public static Expr GetSimpleExpr(string text, ExprCoord c)
		{
			int s = c.StartIndex, e = c.EndIndex;
			if (s > e)
				throw new EmptyExprException(text, s);
			var first = text[s - 1];
			int i;
			if (first == '"' || first == '(')
			{
				i = FindNext(text, s + 1, first == '"' ? '"' : ')');
				if (i < e)
					throw new InvalidCharException(text, i + 1);
				if (i > e)
					throw new ReadingOutOfRangeException(text, i);
				if (first == '"')
					return new SLiteralExpr(text.Substring(s, e - s - 1));
				return Expr.FromString(text, s + 1, e - 1);
			}
			if (PABCSystem_implementation______.PABCSystem_implementation______.IsDigit(first))
			{
				var dot = false;
				for (i = s; i <= e; i++)
					if (text[i - 1] == '.' && !dot)
						dot = true;
					else if (!PABCSystem_implementation______.PABCSystem_implementation______.IsDigit(text[i - 1]))
						throw new InvalidCharException(text, i);
				return new NLiteralExpr(double.Parse(text.Substring(s - 1, e - s + 1), CultureInfo.InvariantCulture));
			}
			if (!PABCSystem_implementation______.PABCSystem_implementation______.IsLetter(first) && first != '_')
				throw new InvalidCharException(text, s);
			for (i = s; i <= e && IsNameChar(text[i - 1]); i++) ;
			var name = text.Substring(s - 1, i - s);
			if (i > e)
				return new VarExpr(name);
			if (text[i - 1] != '(')
				throw new InvalidCharException(text, i);
			var close = FindNext(text, i + 1, ')');
			if (close < e)
				throw new InvalidCharException(text, close + 1);
			if (close > e)
				throw new ReadingOutOfRangeException(text, close);
			// The arguments are split at the commas outside quotes and brackets.
			var args = new List<string>();
			var start = i + 1;
			for (var j = start; j < close; j++)
				if (text[j - 1] == '"')
					j = FindNext(text, j + 1, '"');
				else if (text[j - 1] == '(')
					j = FindNext(text, j + 1, ')');
				else if (text[j - 1] == ',')
				{
					args.Add(text.Substring(start - 1, j - start));
					start = j + 1;
				}
			if (close > i + 1)
				args.Add(text.Substring(start - 1, close - start));
			return new FuncExpr(name, args.ToArray());
		}
		
		/// <summary>
		/// A sum, product or power with a single positive item is that item itself.
		/// </summary>
		static Expr Single(ComplexExpr c)
		{
			return c.Positive.Count == 1 && c.Negative.Count == 0 ? c.Positive[0] : c;
		}
		
		/// <summary>
		/// Builds the tree from the segments FromString collected: ^ binds tighter than * and /,
		/// which bind tighter than + and -.
		/// </summary>
		public static Expr ParseOrderedOps(string text, List<ExprCoord> coords)
		{
			var builder = new SimpleExprBuilder(text);
			var plus = new PlusExpr();
			MltExpr mlt = null;
			PowExpr pow = null;
			bool negative = false, divide = false;
			Action closeFactor = () => (divide ? mlt.Negative : mlt.Positive).Add(Single(pow));
			Action closeTerm = () => (negative ? plus.Negative : plus.Positive).Add(Single(mlt));
			foreach (var item in coords.ConvertAll(builder.BuildExpr))
			{
				if (item.Item1 == ArithOp.pow)
				{
					pow.Positive.Add(item.Item2);
					continue;
				}
				if (item.Item1 == ArithOp.mlt || item.Item1 == ArithOp.divide)
					closeFactor();
				else
				{
					if (mlt != null)
					{
						closeFactor();
						closeTerm();
					}
					mlt = new MltExpr();
					negative = item.Item1 == ArithOp.minus;
				}
				divide = item.Item1 == ArithOp.divide;
				pow = new PowExpr();
				pow.Positive.Add(item.Item2);
			}
			closeFactor();
			closeTerm();
			return Single(plus);
		}
	}
}
