/*
 * Obsolete wrapper that writes each message at Info level to the NLog logger named "LEGACY".
 */
using System;
using NLog;

namespace Fenravio.Util
{
    [Obsolete("Use NLog instead - LogManager.GetCurrentClassLogger()")]
    public class Logging
    {
        private static readonly Logger Logger = LogManager.GetLogger("LEGACY");

        public static void Log(string message)
        {
            Logger.Info(message);
        }
    }
}
