using System;
using System.Text.RegularExpressions;

namespace SolnoRix.Http
{
    /// <summary>
    /// Encapsulates information for a http request.
    /// </summary>
    public class HttpRequestInfo
    {
        /// <summary>
        /// Indicates whether the request line is valid.
        /// </summary>
        public bool IsValidRequestLine { get; set; }

        /// <summary>
        /// The method e.g. POST, GET
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// The http request host name
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// The http request Uri.
        /// </summary>
        public string Uri { get; set; }

        /// <summary>
        /// A flag indicating whether or not the user has been authorised 
        /// to use this site and has already been charged at least once today.
        /// </summary>
        public bool Authorised { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="httpRequestLine"></param>
        public HttpRequestInfo(string httpRequestLine)
        {
            Authorised = false;
            Uri = string.Empty;
            Host = string.Empty;
            Method = string.Empty;
            IsValidRequestLine = false;

            // Only a request line that starts with a known method, has single spaces around the
            // uri and ends with HTTP/d.d is accepted; anything else leaves the empty defaults and
            // IsValidRequestLine false.
            Match m = HttpRequestRegex.Match(httpRequestLine);

            if (m.Success)
            {
                Method = m.Groups["method"].Value;
                Uri = m.Groups["uri"].Value;
                // A non-CONNECT request whose uri is not absolute, such as "/index.html", makes
                // the Uri constructor throw out of this constructor.
                Host = GetHostNameForHttpRequest(Method, Uri);
                IsValidRequestLine = true;
            }
        }

        /// <summary>
        /// IPSig-1308: Deal appropriately with CONNECT requests
        /// </summary>
        /// <param name="requestMethod"></param>
        /// <param name="requestUri"></param>
        /// <returns></returns>
        private static string GetHostNameForHttpRequest(string requestMethod, string requestUri)
        {
            if (requestMethod.ToUpper().Equals("CONNECT"))
            {
                // CONNECT targets are host:port, so "example.com:443" yields "example.com";
                // without a colon the whole target is the host.
                if (requestUri.Contains(":"))
                {
                    return requestUri.Substring(0, requestUri.IndexOf(':'));
                }
                else
                {
                    return requestUri;
                }
            }
            else
            {
                // Other methods are expected to carry an absolute uri, as sent to a proxy, from
                // which the host is taken.
                Uri u = new Uri(requestUri);
                return u.Host;
            }
        }

        /// <summary>
        /// The lazy uri group stops at the first space followed by an HTTP version, and Multiline
        /// lets "^" match at the start of any line of the input.
        /// </summary>
        private static readonly Regex HttpRequestRegex = new Regex(@"^(?<method>HEAD|GET|POST|PUT|DELETE|TRACE|OPTIONS|CONNECT)[ ](?<uri>.+?)[ ](?<httpversion>HTTP/[0-9]\x2e[0-9])", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Multiline);
    }
}
