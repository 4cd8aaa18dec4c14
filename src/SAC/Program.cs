using System;
using System.IO;

namespace SAC
{
    public static class Program
    {
        /// <summary>
        /// The console window's width and height; 0 when the output is redirected.
        /// </summary>
        internal static int WW, WH;

        /// <summary>
        /// Shows the library in lib, from its top, until a script is chosen and run.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            WW = Console.WindowWidth;
            WH = Console.WindowHeight;
            var lib = new Lib(Path.GetFullPath("lib"), null);
            while (true)
            {
                var a = lib.AskUser();
                if (a is Lib l)
                    lib = l;
                else if (a is ScriptFile s)
                    s.Start();
            }
        }
    }
}
