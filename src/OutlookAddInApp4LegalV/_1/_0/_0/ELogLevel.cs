namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// The levels CLogger.WriteLog maps onto log4net.
    /// </summary>
    enum ELogLevel
    {
        DEBUG,
        INFO,
        WARN,
        ERROR,
        FATAL
    }
}
