/*
 * Points the log4net root logger at one rolling file whose path comes from the add-in config,
 * replacing any earlier appenders. The start, end and failure of this setup are reported through
 * CLogger, not log4net.
 */
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using System;
using System.IO;

namespace OutlookAddInApp4LegalV._1._0._0
{
    class Logger
    {
        public static void setup()
        {
            CLogger.WriteLog(ELogLevel.INFO, "setup (Logger class) - Begin");
            try
            {
                log4net.Repository.Hierarchy.Hierarchy hierarchy =
                (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();

                // Clearing first means a repeated setup call does not write each line twice.
                hierarchy.Root.RemoveAllAppenders();

                log4net.Layout.PatternLayout patternLayout = new log4net.Layout.PatternLayout();
                // Each line holds date, thread, level padded to five characters, logger name and
                // message, followed by any exception.
                patternLayout.ConversionPattern = "%date [%thread] %-5level %logger - %message%newline%exception";
                patternLayout.ActivateOptions();

                log4net.Appender.RollingFileAppender roller = new log4net.Appender.RollingFileAppender();
                roller.AppendToFile = true;
                roller.File = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalLogFilePath");
                roller.Layout = patternLayout;
                // With zero backups, rolling keeps no older files.
                roller.MaxSizeRollBackups = 0;

                // Always writes to the configured file name.
                roller.StaticLogFileName = true;
                roller.ActivateOptions();
                hierarchy.Root.AddAppender(roller);

                // Info level drops DEBUG messages.
                hierarchy.Root.Level = log4net.Core.Level.Info;
                hierarchy.Configured = true;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "setup (Logger class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "setup (Logger class) - End");
        }
    }
}
