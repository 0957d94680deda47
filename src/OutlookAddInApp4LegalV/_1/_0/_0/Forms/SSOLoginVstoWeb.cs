namespace OutlookAddInApp4LegalV._1._0._0.Forms
{
    /// <summary>
    /// Opens the single sign-on address the sign-in page gives
    /// (DomManipulationDotnetInterop.openSSoLoginScreen).
    /// </summary>
    public class SSOLoginVstoWeb : OTAWebForm
    {
        public SSOLoginVstoWeb(string ssoURL) : base(ssoURL)
        {
        }
    }
}
