using System;

namespace MiscData
{
    public static class MiscData
    {
        /// <summary>
        /// Writes its arguments to the console as one line.
        /// </summary>
        public static void Log(params object[] args)
        {
            Console.WriteLine(string.Concat(args));
        }
    }

    /// <summary>
    /// A screen position, as GetCursorPos fills it.
    /// </summary>
    public struct Point
    {
        public int X, Y;
    }
}
