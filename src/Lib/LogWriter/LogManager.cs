/*
 * Keeps one log4net logger per name in a static dictionary. The first request for a name creates
 * the logger against this assembly, and later requests return that same object.
 */
using System.Collections.Generic;

namespace Velneto.RISr2.Lib.LogWriter
{
    /// <summary>Hands out one log4net logger per name.</summary>
    public static class LogManager
    {
        private static readonly Dictionary<string, log4net.ILog> mLoggers = new Dictionary<string, log4net.ILog>();

        public static log4net.ILog GetCachedLogger(string name)
        {
            // The lock makes lookup and insert one step, so two threads asking for a new name
            // cannot both Add it.
            lock (mLoggers)
            {
                log4net.ILog logger;
                if (!mLoggers.TryGetValue(name, out logger))
                {
                    logger = log4net.LogManager.GetLogger(typeof(LogManager).Assembly, name);
                    mLoggers.Add(name, logger);
                }
                return logger;
            }
        }
    }
}
