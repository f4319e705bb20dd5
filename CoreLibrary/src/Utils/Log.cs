/*
 * Sends messages to the Android log under one tag that subclasses can change; Debug has an empty
 * body, so debug messages are dropped.
 */
namespace CoreLibrary.Utils
{
    public class Log
    {
        protected static string LogTag = "Android";

        public static void Debug(string message)
        {
        }

        public static void Error(string message)
        {
            Android.Util.Log.Error(LogTag, message);
        }

        public static void Warn(string message)
        {
            Android.Util.Log.Warn(LogTag, message);
        }

        public static void Info(string message)
        {
            Android.Util.Log.Info(LogTag, message);
        }
    }
}
