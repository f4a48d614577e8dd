using System;

namespace SolnoRix.Http
{
    /// <summary>
    /// Handlers receive the verb, host and url of one intercepted request.
    /// </summary>
    public delegate void HttpRequestEventHandler(object sender, HttpRequestEventArgs e);

    /// <summary>
    /// Encapsulates the data for a Http Request.
    /// </summary>
    public class HttpRequestEventArgs : EventArgs
    {
        /// <summary>
        /// The 'Verb' e.g. 'POST', 'GET', 'CONNECT'
        /// </summary>
        public string Verb { get; set; }

        /// <summary>
        /// The request Host e.g. 'www.google.com'
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// The request Url e.g. 'http://www.google.com'
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Values are stored as given; no parsing or validation is done here.
        /// </summary>
        public HttpRequestEventArgs(string verb, string host, string url)
        {
            Verb = verb;
            Host = host;
            Url = url;
        }
    }
}
