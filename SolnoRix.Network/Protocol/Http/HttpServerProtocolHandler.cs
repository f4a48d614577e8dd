/*
 * Serves files from one local directory over a minimal HTTP/1.0 exchange on a single connection.
 * Write buffers incoming bytes and passes every complete line to ProcessCommandLine; only lines
 * starting with GET produce a response, and other lines are ignored. ProcessGetCommand maps the
 * request path onto the directory and picks a 200, 403 or 404 reply. Each Send method builds the
 * full response bytes and stores them through SetResponseData. Read hands the stored bytes out
 * once, and IsProtocolFinished is true from the first response on, which ends the session after
 * that send.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using SolnoRix.Utility;

namespace SolnoRix.Network.Protocol.Http
{
    public class HttpServerProtocolHandler : IProtocolHandler
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private const string ServerName = "Simple File Server";
        /// <summary>
        /// Root directory; requested paths resolve against it and must stay under it to be served.
        /// </summary>
        private readonly DirectoryInfo _localFileStore;

        private readonly LineBuffer _commandBuffer = new LineBuffer();
        /// <summary>
        /// Set by both SetResponseData overloads and never cleared, so once a response exists the
        /// handler stays finished.
        /// </summary>
        private bool _responseComplete;
        /// <summary>
        /// Pending output, set to null once Read has taken it.
        /// </summary>
        private byte[] _response;

        public HttpServerProtocolHandler(DirectoryInfo localFileStore)
        {
            _localFileStore = localFileStore;
        }

        private void SetResponseData(string response)
        {
            _response = Encoding.ASCII.GetBytes(response);
            _responseComplete = true;
        }

        private void SetResponseData(byte[] data)
        {
            _response = data;
            _responseComplete = true;
        }

        private void SendBadRequestResponse()
        {
            var body = "<html><body>400 Bad Request</body></html>";
            var sb = new StringBuilder();
            sb.AppendFormat("HTTP/1.0 400 Bad Request\r\n");
            sb.AppendFormat("Server: {0}\r\n", ServerName);
            sb.AppendFormat("Content-Type: text/html\r\n");
            // The body is ASCII, so its character count equals the byte count after
            // SetResponseData encodes it.
            sb.AppendFormat("Content-Length: {0}\r\n", body.Length);
            sb.AppendFormat("\r\n");
            sb.AppendFormat("{0}", body);

            SetResponseData(sb.ToString());
        }

        private void SendInternalServerErrorResponse()
        {
            var body = "<html><body>500 Internal Server Error</body></html>";
            var sb = new StringBuilder();
            sb.AppendFormat("HTTP/1.0 500 Internal Server Error\r\n");
            sb.AppendFormat("Server: {0}\r\n", ServerName);
            sb.AppendFormat("Content-Type: text/html\r\n");
            sb.AppendFormat("Content-Length: {0}\r\n", body.Length);
            sb.AppendFormat("\r\n");
            sb.AppendFormat("{0}", body);

            SetResponseData(sb.ToString());
        }

        private void SendNotFoundResponse(string uriString)
        {
            // The path comes straight from the request line and is echoed into the page, so it is
            // HTML-encoded first.
            var body = string.Format("<html><body>404 Not Found {0}</body></html>", WebUtility.HtmlEncode(uriString));
            var sb = new StringBuilder();
            sb.AppendFormat("HTTP/1.0 404 Not Found\r\n");
            sb.AppendFormat("Server: {0}\r\n", ServerName);
            sb.AppendFormat("Content-Type: text/html\r\n");
            sb.AppendFormat("Content-Length: {0}\r\n", body.Length);
            sb.AppendFormat("\r\n");
            sb.AppendFormat("{0}", body);

            SetResponseData(sb.ToString());
        }

        private void SendForbiddenResponse(string uriString)
        {
            var body = string.Format("<html><body>Directory Listing Denied: {0}</body></html>", WebUtility.HtmlEncode(uriString));
            var sb = new StringBuilder();
            sb.AppendFormat("HTTP/1.0 403 Forbidden\r\n");
            sb.AppendFormat("Server: {0}\r\n", ServerName);
            sb.AppendFormat("Content-Type: text/html\r\n");
            sb.AppendFormat("Content-Length: {0}\r\n", body.Length);
            sb.AppendFormat("\r\n");
            sb.AppendFormat("{0}", body);

            SetResponseData(sb.ToString());
        }

        private void SendOkResponse(FileInfo fi)
        {
            // The whole file is loaded into memory, so Content-Length is exact and the response is
            // a single buffer.
            var fileBytes = File.ReadAllBytes(fi.FullName);

            var sb = new StringBuilder();
            sb.AppendFormat("HTTP/1.0 200 OK\r\n");
            sb.AppendFormat("Server: {0}\r\n", ServerName);
            // In the HTTP date format (RFC 1123, GMT).
            sb.AppendFormat("Last-Modified:  {0}\r\n", fi.LastWriteTimeUtc.ToString("R"));

            // Extensions match without regard to case, so "PHOTO.JPG" gets image/jpeg; any other
            // extension, or none, falls to application/octet-stream.
            if(fi.Extension.Equals(".txt", StringComparison.InvariantCultureIgnoreCase))
            {
                sb.AppendFormat("Content-Type: text/plain\r\n");
            }
            else if(fi.Extension.Equals(".htm", StringComparison.InvariantCultureIgnoreCase) ||
                    fi.Extension.Equals(".html", StringComparison.InvariantCultureIgnoreCase)
                )
            {
                sb.AppendFormat("Content-Type: text/html\r\n");
            }
            else if(fi.Extension.Equals(".gif", StringComparison.InvariantCultureIgnoreCase)
                )
            {
                sb.AppendFormat("Content-Type: image/gif\r\n");
            }
            else if(fi.Extension.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase) ||
                    fi.Extension.Equals(".jpeg", StringComparison.InvariantCultureIgnoreCase)
                )
            {
                sb.AppendFormat("Content-Type: image/jpeg\r\n");
            }
            else if(fi.Extension.Equals(".png", StringComparison.InvariantCultureIgnoreCase)
                )
            {
                sb.AppendFormat("Content-Type: image/png\r\n");
            }
            else
            {
                sb.AppendFormat("Content-Type: application/octet-stream\r\n");
            }

            sb.AppendFormat("Content-Length: {0}\r\n", fileBytes.Length);
            sb.AppendFormat("\r\n");

            // Only the header text is ASCII-encoded; the file bytes are appended raw so binary
            // content never passes through a text encoding.
            var headerBytes = Encoding.ASCII.GetBytes(sb.ToString());

            var responseBytes = new byte[headerBytes.Length + fileBytes.Length];
            headerBytes.CopyTo(responseBytes, 0);
            fileBytes.CopyTo(responseBytes, headerBytes.Length);

            SetResponseData(responseBytes);
        }

        private void ProcessGetCommand(string uriString)
        {
            var rootUri = new Uri(_localFileStore.FullName);
            var uri = new Uri(string.Format("{0}{1}", rootUri.AbsoluteUri, uriString));

            // A path ending in "/" names a directory, as in "GET / HTTP/1.0", and is refused with
            // 403 instead of being listed.
            if(uri.AbsoluteUri.EndsWith("/"))
            {
                SendForbiddenResponse(uriString);
                return;
            }

            var fi = new FileInfo(uri.LocalPath);

            // The trailing separator makes the prefix check exact: a root C:\www does not admit
            // C:\wwwroot\x, and a request path without a leading slash such as "a.txt" resolves to
            // C:\wwwa.txt and gets 404.
            var rootPath = _localFileStore.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Paths that resolve outside the root get the same 404 as files that do not exist.
            if(!fi.FullName.StartsWith(rootPath, StringComparison.InvariantCultureIgnoreCase))
            {
                SendNotFoundResponse(uriString);
                return;
            }

            if(fi.Exists)
            {
                SendOkResponse(fi);
                return;
            }
            SendNotFoundResponse(uriString);
        }

        private void ProcessCommandLine(string command)
        {
            Logger.Debug(@"Request: {0}", command);
            // Only the method is matched without regard to case; the path keeps its case for the
            // file lookup.
            try
            {
                if(command.ToUpper().StartsWith("GET "))
                {
                    // The request line must split on single spaces into exactly three parts; "GET
                    // /a b HTTP/1.0" gives four and "GET /" gives two, and both are answered with
                    // 400.
                    var parts = command.Split(' ');
                    if(parts.Length == 3)
                    {
                        var uriString = parts[1];
                        ProcessGetCommand(uriString);
                    }
                    else
                    {
                        SendBadRequestResponse();
                    }
                }
            }
            catch(Exception e)
            {
                // Any failure while handling, such as a malformed URI or an unreadable file,
                // becomes a 500; if building that fails too, the error is only logged and no
                // response is set.
                Logger.Error(e);
                try
                {
                    SendInternalServerErrorResponse();
                }
                catch(Exception ex)
                {
                    Logger.Error(ex);
                }
            }
        }

        public bool IsProtocolFinished
        {
            get
            {
                return _responseComplete;
            }
        }

        public byte[] Read()
        {
            // Output is handed out once: a copy is returned and the field is cleared, so the next
            // call returns null until another response is set.
            if(_response != null && _response.Length > 0)
            {
                var response = new byte[_response.Length];
                _response.CopyTo(response, 0);
                _response = null;
                return response;
            }
            return null;
        }

        public void Write(byte[] incomingData)
        {
            // Lines are taken until ReadLine returns null, so several lines arriving in one chunk
            // are each processed in order, and a later response replaces one that Read has not yet
            // taken.
            _commandBuffer.Write(incomingData);
            string command;
            while((command = _commandBuffer.ReadLine()) != null)
            {
                ProcessCommandLine(command);
            }
        }
    }
}
