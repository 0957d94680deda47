using System;
using System.Configuration;
using System.Reflection;

namespace OutlookAddInApp4LegalV._1._0._0
{
    class ConnectionStringProvider
    {
        /// <summary>
        /// Address of a private instance; empty unless set, in which case
        /// Helpers.forJalreTecPrivateInstance fills an empty App4LegalURL with it.
        /// </summary>
        public static string jalreTec_instance_URL = string.Empty;

        /// <summary>
        /// Returns the hosted web app address (the "HostedAppURL" key of the appSettings in the
        /// add-in's own config file, OutlookAddInApp4LegalV.dll.config), or an empty string.
        /// </summary>
        public static string GetConnectionString()
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                KeyValueConfigurationElement hostedAppURL = config.AppSettings.Settings["HostedAppURL"];
                return hostedAppURL == null ? string.Empty : hostedAppURL.Value;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ConnectionStringProvider - GetConnectionString - Error: " + ex.Message);
                return string.Empty;
            }
        }
    }
}
