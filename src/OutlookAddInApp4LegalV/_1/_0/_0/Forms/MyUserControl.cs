using System;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json.Linq;

namespace OutlookAddInApp4LegalV._1._0._0.Forms
{
    /// <summary>
    /// The task pane: a WebView2 showing a page of the hosted web app, with a
    /// DomManipulationDotnetInterop as the page's host object
    /// (chrome.webview.hostObjects.DomManipulationDotnetInterop). When WebView2 cannot start, the
    /// failure is logged and the pane stays empty.
    /// </summary>
    public class MyUserControl : UserControl
    {
        private readonly WebView2 webView = new WebView2 { Dock = DockStyle.Fill };
        private readonly string pageUrl;

        public MyUserControl(string pageAndQuery)
        {
            pageUrl = PageUrl(pageAndQuery);
            Controls.Add(webView);
            StartWebView();
        }

        /// <summary>The address of the page the pane shows.</summary>
        public string Address => pageUrl;

        /// <summary>
        /// The address of a web app page: the HostedAppURL config value, then the page and query,
        /// for example "note?email=single".
        /// </summary>
        internal static string PageUrl(string pageAndQuery)
        {
            return XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "HostedAppURL").TrimEnd('/') + "/" + pageAndQuery;
        }

        private async void StartWebView()
        {
            CLogger.WriteLog(ELogLevel.INFO, "MyUserControl - StartWebView - Begin: " + pageUrl);
            try
            {
                await webView.EnsureCoreWebView2Async();
                webView.CoreWebView2.AddHostObjectToScript("DomManipulationDotnetInterop", new DomManipulationDotnetInterop());
                webView.CoreWebView2.WebMessageReceived += (sender, e) => ReceiveWebMessage(e.WebMessageAsJson);
                webView.CoreWebView2.Navigate(pageUrl);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl - StartWebView - WebView2 could not start - Error: " + ex.Message);
                // A WebView2 without its runtime cannot even paint itself, so the pane stays empty.
                webView.Visible = false;
            }
        }

        /// <summary>
        /// Takes a message the page posted: a JSON object (or a JSON string holding one) whose
        /// "action" names the handler, for example
        /// {"action":"setNewUserApiKey","data":{"key":"..."}}. The whole object goes to the handler,
        /// which reads its "data".
        /// </summary>
        public void ReceiveWebMessage(string message)
        {
            try
            {
                JToken token = JToken.Parse(message);
                if (token.Type == JTokenType.String)
                {
                    token = JToken.Parse((string)token);
                }
                string action = (string)token["action"];
                CLogger.WriteLog(ELogLevel.INFO, "MyUserControl - ReceiveWebMessage - action: " + action);
                switch (action)
                {
                    case "setLoginDataForBackEnd":
                        DomManipulationDotnetInterop.setLoginDataForBackEnd(token);
                        // The sign-in button label and the enabled states follow Stat only after
                        // the ribbon is invalidated.
                        ThisAddIn.ribbonInstance?.Invalidate();
                        break;
                    case "setNewUserApiKey":
                        DomManipulationDotnetInterop.setNewUserApiKey(token);
                        break;
                    default:
                        CLogger.WriteLog(ELogLevel.WARN, "MyUserControl - ReceiveWebMessage - no handler for action: " + action);
                        break;
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl - ReceiveWebMessage - Error: " + ex.Message);
            }
        }
    }
}
