/*
 * Decides whether the add-in should render through WebView2 rather than the IE engine, and clears
 * the signed-in user's local state on logout. isWebView2Supported combines an optional
 * configuration override with two environment checks: the running Outlook build must be recent
 * enough, and an Evergreen WebView2 runtime must be installed. The Outlook build check also writes
 * the detected build number to a separate XML file. Every method here logs failures and falls back
 * to false or leaves state as is instead of throwing.
 */
using System;
using System.Windows.Forms;
using Ionic.Zip;
using Microsoft.Office.Tools.Outlook;
using System.IO;
using System.Web.Script.Serialization;
using System.Diagnostics;
using System.Security.Principal;
using Microsoft.Web.WebView2.Core;

namespace OutlookAddInApp4LegalV._1._0._0
{
    class HelperModule
    {
        public static bool isWebView2Supported()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Check if WebView2 Supported Start");
            var isSupported = false;
            try
            {
                // A configured value of "edge" or "ie" (case-insensitive) overrides the detection
                // result; any other value, or an empty one, falls through to the two checks.
                string webView2Rendering = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "webView2Rendering");

                // Both checks run before the override is read, so the detected Outlook version is
                // saved even when the override decides the result.
                var isOfficeCompatible = checkOfficeBuildVersionIsCompatible();
                var isWebViewInstalled = WebViewIsInstalled();

                if (!string.IsNullOrEmpty(webView2Rendering))
                {
                    if (webView2Rendering.ToLower() == "edge")
                    {
                        return true;
                    }
                    else if (webView2Rendering.ToLower() == "ie")
                    {
                        return false;
                    }
                }

                if (isOfficeCompatible&& isWebViewInstalled)
                {
                    isSupported=true;
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "isWebView2Supported - Error: "+ ex.StackTrace.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "isWebView2Supported - Error: " + ex.Message.ToString());
            }
            return isSupported;
        }


        /// <summary>
        /// Returns true only for an Outlook build of 16.0.13530 or later.
        /// </summary>
        private static bool checkOfficeBuildVersionIsCompatible()
        {
            try
            {
                Microsoft.Office.Interop.Outlook.Application app = new Microsoft.Office.Interop.Outlook.Application();

                // Get the full version number
                string outlookVersion = app.Version;
                CLogger.WriteLog(ELogLevel.INFO, "Outlook Full Version number START ");
                CLogger.WriteLog(ELogLevel.INFO, "outlookVersion: " + outlookVersion);
                // Initialize currentBuildNumber with a default value
                string currentBuildNumber = string.Empty;

                // Extract the minor and build numbers
                try
                {
                    // Outlook reports a version such as "16.0.0.13530", which becomes "16.0.13530"
                    // here and equals the minimum. A version not shaped as 16.0.0.X leaves
                    // currentBuildNumber empty.
                    string[] versionParts = outlookVersion.Split('.');
                    var major=versionParts[0]== "16"; // Assuming version starts with 16.0.X.Y
                    var minor = versionParts[1]=="0";
                    var build = versionParts[2]=="0";
                    if (major && minor && build)
                    {
                        currentBuildNumber = (versionParts[0] + "." + versionParts[2] + "." + versionParts[3]);
                    }
                    CLogger.WriteLog(ELogLevel.INFO, "currentBuildNumber: " + currentBuildNumber);
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.INFO, "Building the outlookVersion Exception: " + ex.Message.ToString());
                }
                CLogger.WriteLog(ELogLevel.INFO, "Outlook Full Version number : " + currentBuildNumber.ToString());
                // Compare with the required versions
                Version minimumSupportedBuild = new Version(16, 0, 13530); // Change to required minimum build version
                    // An empty or malformed build string makes this constructor throw, which the
                    // outer catch turns into false. In that case the XML write below does not
                    // happen.
                    Version currentBuild = new Version(currentBuildNumber);
                XMLParser.ChangeXmlNode(ThisAddIn.OutlookVerPath, "OutlookVersion", currentBuildNumber.ToString());
                if (currentBuild >= minimumSupportedBuild)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "checkOfficeBuildVersionIsCompatiable - Error: " + ex.Message.ToString());
                return false;
            }

        }
        private static bool WebViewIsInstalled()
        {
            string browserVersion = null;

            try
            {
                // This call throws WebView2RuntimeNotFoundException when no runtime is installed,
                // which leaves browserVersion null.
                browserVersion = CoreWebView2Environment.GetAvailableBrowserVersionString();
            }
            catch (WebView2RuntimeNotFoundException ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "WebViewIsInstalled - WebView2RuntimeNotFoundException - Error: " + ex.Message.ToString());
            }

            if (browserVersion != null && CoreWebView2Environment.CompareBrowserVersions(browserVersion, "100.0.0.0") >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Resets the add-in to a signed-out state by clearing in-memory flags, the cached profile
        /// image, and the stored credentials and keys.
        /// </summary>
        public static void logOut()
        {
            CLogger.WriteLog(ELogLevel.INFO, "HelperModule - logOut - START ");
            try
            {
                // The session flag is cleared first, so it is already false if a later step throws
                // and stops the remaining cleanup.
                ThisAddIn.Stat = false;
                // The profile image path is built with forward slashes, which File.Exists and
                // File.Delete accept on Windows.
                var path = ThisAddIn.WebResourcePath.Replace("\\", "/") + "/aui/images/ProfileImage.png";
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);
                ThisAddIn.IsUpdateFound = false;
                // The XML nodes and their in-memory copies, userId and userKey, are cleared in
                // pairs so the file and memory match after a full run.
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", null, true);
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Password", null);
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", null);
                ThisAddIn.userId = null;
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", null);
                ThisAddIn.userKey = null;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "HelperModule - logOut - Error " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "HelperModule - logOut - Error " + ex.InnerException?.ToString());
            }
        }
    }
}
