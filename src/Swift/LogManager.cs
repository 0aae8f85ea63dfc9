using System;

namespace Swift
{
    public class LogManager
    {
        public static readonly LogManager Instance = new LogManager();

        public void Debug(string fmt, params object[] args)
        {
            UnityEngine.Debug.Log(Format(fmt, args));
        }

        public void Info(string fmt, params object[] args)
        {
            UnityEngine.Debug.Log(Format(fmt, args));
        }

        public void Error(string msg)
        {
            UnityEngine.Debug.LogError(msg);
        }

        public void Exception(Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }

        /// <summary>
        /// Callers pass format strings with no arguments or with placeholders that do not fit them
        /// ("{}"), so a string that does not format is logged as it is, followed by its arguments.
        /// </summary>
        private static string Format(string fmt, object[] args)
        {
            if (args == null || args.Length == 0)
                return fmt;
            try
            {
                return string.Format(fmt, args);
            }
            catch (FormatException)
            {
                return fmt + " " + string.Join(", ", args);
            }
        }
    }
}

namespace Swift.Lib
{
    public static class LogHelper
    {
        public static void Log(string msg)
        {
            UnityEngine.Debug.Log(msg);
        }

        public static void LogError(string msg)
        {
            UnityEngine.Debug.LogError(msg);
        }
    }
}
