// Stand-in for the workbench's output window writer (ZalveLia.Acf.VsxBase.Utility.VsOutput): the shell's
// output panes are not here, so each line goes to the console and is kept for a reader.
namespace ZalveLia.Acf.VsxBase.Utility
{
    using System;
    using System.Collections.Generic;

    public static class VsOutput
    {
        /// <summary>The lines written so far.</summary>
        public static readonly List<string> Lines = new List<string>();

        public static void PrintToOutputWindow(string message, bool activate)
        {
            Lines.Add(message);
            Console.WriteLine(message);
        }

        public static void PrintToDebugOutputWindow(string message, bool activate)
        {
            PrintToOutputWindow(message, activate);
        }
    }
}
