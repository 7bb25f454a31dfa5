using System;
using System.IO;
using NLog;
using NLog.Targets;
using NLog.Config;

namespace Fenravio.Util
{
    public class NLogging
    {
        /// <summary>
        /// Points the "tracelog" file target at the ApplicationData Fenravio folder; any failure,
        /// such as no configuration or no such target, is ignored and logging goes on as
        /// configured.
        /// </summary>
        public static void ConfigureLogFile()
        {
            try
            {
                LoggingConfiguration config = LogManager.Configuration;
                FileTarget f = (FileTarget)config.FindTargetByName("tracelog");
                string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fenravio");
                f.FileName = Path.Combine(dataFolder, "BellaTro.trace.log");
            } catch
            {
            }
        }
    }
}
