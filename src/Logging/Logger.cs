using System;

namespace Velneto.RISr2.Logging
{
    /// <summary>
    /// RISr2 trace log: every entry carries its message code and goes to log4net.
    /// Code 123552 is a trace, every other code an error or warning of the RIS message catalogue.
    /// </summary>
    public static class Logger
    {
        public const int TraceCode = 123552;
        private static readonly log4net.ILog mLog = Velneto.RISr2.Lib.LogWriter.LogManager.GetCachedLogger("RISr2");

        public static void Log(int code)
        {
            Log(code, (object)null);
        }

        public static void Log(int code, string message)
        {
            Log(code, (object)message);
        }

        public static void Log(int code, Exception ex)
        {
            Log(code, (object)ex);
        }

        public static void Log(int code, object message)
        {
            string text = message == null ? code.ToString() : string.Format("{0}: {1}", code, message);
            if (code == TraceCode)
                mLog.Debug(text);
            else
                mLog.Error(text);
        }
    }

    public static class PerformanceLogger
    {
        public static void Log(string category, string message)
        {
            Velneto.RISr2.Lib.LogWriter.LogManager.GetCachedLogger("Performance").Info(category + ": " + message);
        }
    }
}
