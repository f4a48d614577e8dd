using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace SolnoRix.Www
{
    /// <summary>
    /// Encapsulates a list of Web Site permissions.
    /// </summary>
    public class WebSitePermissions : ICollection
    {
        #region ICollection

        /// <summary>
        /// Gets the WebSitePermission at the index
        /// </summary>
        public WebSitePermission this[int index]
        {
            get { return (WebSitePermission)_permissionsList[index]; }
        }

        public void CopyTo(Array array, int index)
        {
            _permissionsList.CopyTo(array, index);
        }

        public int Count
        {
            get { return _permissionsList.Count; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public IEnumerator GetEnumerator()
        {
            return _permissionsList.GetEnumerator();
        }

        #endregion

        private readonly ArrayList _permissionsList = new ArrayList();
        private readonly StringBuilder _regExString = new StringBuilder();
        private Regex _regex;

        /// <summary>
        /// Add a new Web Site Permission to list of permissions.
        /// </summary>
        /// <param name="permission"></param>
        public void Add(WebSitePermission permission)
        {
            // A permission whose pattern fails to compile is silently dropped and does not appear
            // in Count or the indexer.
            if (IsValidRegex(permission.UrlPattern))
            {
                // Patterns are joined with "|", so "a" then "b" gives "a|b"; a pattern with a
                // top-level "|" simply adds more alternatives.
                if (_regExString.Length != 0)
                {
                    _regExString.Append("|");
                }
                _regExString.Append(permission.UrlPattern);
                // The combined expression is rebuilt on every Add, so adding n permissions
                // compiles n progressively longer expressions.
                _regex = new Regex(_regExString.ToString(), RegexOptions.IgnoreCase);
                _permissionsList.Add(permission);
            }
        }

        /// <summary>
        /// Determines whether or not the string contains a valid regex.
        /// </summary>
        /// <param name="urlPattern"></param>
        /// <returns></returns>
        private bool IsValidRegex(string urlPattern)
        {
            try
            {
                // This test compile is case-sensitive, while the combined expression uses
                // IgnoreCase; only compile errors matter here.
                new Regex(urlPattern);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether any of the permissions contain the specified url.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool Contains(string url)
        {
            bool contains = false;
            // With no valid permission added the regex is null, so every url is reported as not
            // contained.
            if (_regex != null)
            {
                contains = _regex.IsMatch(url);
            }
            return contains;
        }
    }
}
