// Stand-in for the LoggingExtensions library that LogExtensions (HttpUpdate.cs) names: a logger
// per object name, handed on to log4net. The add-in calls no logging member on it.
namespace LoggingExtensions.Logging
{
    public interface ILog
    {
    }

    public static class Log
    {
        public static ILog GetLoggerFor(string objectName)
        {
            return new Log4NetLog(log4net.LogManager.GetLogger(objectName));
        }

        private class Log4NetLog : ILog
        {
            private readonly log4net.ILog logger;

            public Log4NetLog(log4net.ILog logger)
            {
                this.logger = logger;
            }
        }
    }
}
