using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ReaderUtils
{
    public static class Globals
    {
        /// <summary>
        /// Topic name to AP product id, read from topics.txt beside the program: one topic a line,
        /// its name and product id separated by a tab.
        /// </summary>
        public static readonly Dictionary<string, string> topics = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "topics.txt"))
            .Select(l => l.Split('\t')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);

        /// <summary>
        /// Set when the whole application exits, so that instance windows close without asking.
        /// </summary>
        public static bool exit = false;
    }
}
