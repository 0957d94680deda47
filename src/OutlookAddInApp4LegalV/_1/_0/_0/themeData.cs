using System.Collections.Generic;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// The theme kept for the session ("version" and "data").
    /// </summary>
    static class themeData
    {
        public static Dictionary<string, string> Theme = new Dictionary<string, string>();
    }
}
