using System;

namespace OutlookAddInApp4LegalV._1._0._0
{
    class FileUtility
    {
        /// <summary>
        /// Hands the message on to CLogger at the named level ("INFO", "ERROR", ...); an unknown
        /// level name is logged as INFO.
        /// </summary>
        public static void exportLogFile(string level, string message)
        {
            ELogLevel logLevel;
            if (!Enum.TryParse(level, true, out logLevel))
            {
                logLevel = ELogLevel.INFO;
            }
            CLogger.WriteLog(logLevel, message);
        }
    }
}
