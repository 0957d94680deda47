namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// The "error" text of a reply; empty when the request succeeded.
    /// </summary>
    public class errors
    {
        public string error { get; set; }
    }
}
