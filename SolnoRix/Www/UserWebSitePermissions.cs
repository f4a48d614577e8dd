using SolnoRix.Http;

namespace SolnoRix.Www
{
    /// <summary>
    /// A class for holding a user's WebSite Permissions, consisting of a list of Pre-Paid WebSitePermissions and a list of Post Paid WebSitePermissions.
    /// </summary>
    public sealed class UserWebSitePermissions
    {
        private WebSitePermissions _prePaidPermissions;
        private WebSitePermissions _postPaidPermissions;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public UserWebSitePermissions()
        {
            _prePaidPermissions = new WebSitePermissions();
            _postPaidPermissions = new WebSitePermissions();
        }

        /// <summary>
        /// Collection of WebSitePermissions for the user's Pre-Paid allowance usage.
        /// </summary>
        public WebSitePermissions PrePaid
        {
            get { return _prePaidPermissions; }
        }

        /// <summary>
        /// Collection of WebSitePermissions for the user's Post-Paid allowance usage.
        /// </summary>
        public WebSitePermissions PostPaid
        {
            get { return _postPaidPermissions; }
        }

        /// <summary>
        /// Reset the user's websites permissions ready to repopulate with a refreshed set.
        /// </summary>
        public void Reset()
        {
            // New collections are created instead of being cleared, so a collection obtained
            // earlier from PrePaid or PostPaid keeps its old entries and is no longer consulted.
            _prePaidPermissions = new WebSitePermissions();
            _postPaidPermissions = new WebSitePermissions();
        }

        /// <summary>
        /// Search the WebSitePermissions to determine what, if any, money should be charged for using this url.
        /// </summary>
        /// <param name="url">The url to check.</param>
        /// <returns></returns>
        public HttpPermission GetHttpPermission(string url)
        {
            // PostPaid is checked first, so a url matching both lists is billed to the PostPaid
            // allowance.
            if (_postPaidPermissions.Contains(url))
            {
                return HttpPermission.PostPaid;
            }

            if (_prePaidPermissions.Contains(url))
            {
                return HttpPermission.PrePaid;
            }

            // A url that matches neither list, including when both are empty after Reset, is not
            // charged.
            return HttpPermission.None;
        }
    }
}
