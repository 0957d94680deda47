/*
 * Subclasses the Windows Forms WebBrowser control without adding or changing any behavior.
 */
namespace OutlookAddInApp4LegalV._1._0._0.Forms
{
    internal class MyBrowser : System.Windows.Forms.WebBrowser
    {
        public MyBrowser()
        {

        }
    }
}
