// Stand-in for the PascalABC.NET system unit (PABCSystem and PABCSystem_implementation______),
// which no package registry serves: only the members this program calls, each doing the real work.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PABCSystem
{
    public static class PABCSystem
    {
        static readonly System.Random rnd = new System.Random();

        public static T[] ArrFill<T>(int count, T value) => Enumerable.Repeat(value, count).ToArray();

        public static bool TryStrToFloat(string s, ref double res) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out res);

        public static bool TryStrToInt(string s, ref int res) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out res);

        public static void Halt() => Environment.Exit(0);

        public static void Sleep(int ms) => System.Threading.Thread.Sleep(ms);

        public static double Random() { lock (rnd) return rnd.NextDouble(); }

        public static void Write(string s) => Console.Write(s);

        public static void Writeln(object o) => Console.WriteLine(o);

        public static string Readln() => Console.ReadLine();

        public static string ReadlnString(string prompt)
        {
            Console.Write(prompt);
            return Console.ReadLine() ?? "";
        }

        /// <summary>c repeated n times; "" when n is 0 or less.</summary>
        public static string StringOfChar(char c, int n) => n > 0 ? new string(c, n) : "";

        public static string JoinIntoString<T>(this IEnumerable<T> s, string sep) => PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(s, sep);
    }
}

namespace PABCSystem_implementation______
{
    public static class PABCSystem_implementation______
    {
        public static U[] ConvertAll<T, U>(T[] a, Func<T, U> f) => a.Select(f).ToArray();

        public static string JoinIntoString<T>(IEnumerable<T> s, string sep) => string.Join(sep, s);

        public static int IndexOf<T>(T[] a, T v) => Array.IndexOf(a, v);

        public static bool IsDigit(char c) => char.IsDigit(c);

        public static bool IsLetter(char c) => char.IsLetter(c);

        /// <summary>s with every occurrence of each of the texts removed.</summary>
        public static string Remove(string s, string[] texts) => texts.Aggregate(s, (r, t) => r.Replace(t, ""));
    }
}
