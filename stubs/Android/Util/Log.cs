// Stand-in for Android.Util.Log: prints "<level>/<tag>: <message>" to standard output.
using System;
namespace Android.Util
{
    /// <summary>The host's log, printed as "level/tag: message".</summary>
    public static partial class Log
    {
        private static int Print(char level, string tag, string msg)
        {
            Console.WriteLine(level + "/" + tag + ": " + msg);
            return 1;
        }

        public static int Verbose(string tag, string msg) => Print('V', tag, msg);
        public static int Debug(string tag, string msg) => Print('D', tag, msg);
        public static int Info(string tag, string msg) => Print('I', tag, msg);
        public static int Warn(string tag, string msg) => Print('W', tag, msg);
        public static int Error(string tag, string msg) => Print('E', tag, msg);
    }
}
