namespace SolnoRix.Www
{
    /// <summary>
    /// Encapsulates the data used to determine whether or not a web site is deemed to be permissable or not.
    /// </summary>
    public sealed class WebSitePermission
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public WebSitePermission()
        {
        }

        /// <summary>
        /// No validation is done here; an invalid UrlPattern is only rejected when the permission
        /// is added to a WebSitePermissions list.
        /// </summary>
        public WebSitePermission(string urlPattern, string startingUrl, bool isDisplayUrl, bool isPrePaid)
        {
            UrlPattern = urlPattern;
            StartingUrl = startingUrl;
            IsDisplayUrl = isDisplayUrl;
            IsPrePaid = isPrePaid;
        }

        /// <summary>
        /// A Regular Expression pattern used to determine whether or not a url is a match for this permission
        /// </summary>
        public string UrlPattern { get; set; }
        
        /// <summary>
        /// The starting url for a previously authenticated page that will enable a call to the web site.
        /// </summary>
        public string StartingUrl { get; set; }

        /// <summary>
        /// Determines whether or not this site is a display page.  Requests matching these web sites should not be modulated, however they can still be added to lists of web sites as tracking data.
        /// </summary>
        public bool IsDisplayUrl { get; set; }

        /// <summary>
        /// Determines whether a request to this web site should use the user's PrePaid or PostPaid allowance (if this is not a DisplayUrl).
        /// </summary>
        public bool IsPrePaid { get; set; }
    }
}
