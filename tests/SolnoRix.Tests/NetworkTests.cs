/*
 * Checks the HTTP file server over a real socket, and the two line-splitting helpers used by the
 * text protocols. Get sends a raw request and reads until the server closes the connection, so
 * each request uses HTTP/1.0 and relies on the server closing after one response. LineBuffer and
 * LineReader are tested in memory, with input that splits or ends lines in different ways.
 */
using System.IO;
using System.Net.Sockets;
using System.Text;
using SolnoRix.Network.Protocol.Http;
using SolnoRix.Network.SocketServer;
using SolnoRix.Utility;
using Xunit;

namespace SolnoRix.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// CopyTo returns only at the end of the stream, so this blocks until the server closes the
        /// connection.
        /// </summary>
        private static string Get(int port, string request)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            {
                var stream = client.GetStream();
                var bytes = Encoding.ASCII.GetBytes(request);
                stream.Write(bytes, 0, bytes.Length);
                var ms = new MemoryStream();
                stream.CopyTo(ms);
                return Encoding.ASCII.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// Files are served only from the temporary root. A file gives 200 with its type and length
        /// ("hello world" is 11 ASCII bytes), a missing file gives 404 and a folder gives 403. A
        /// request line with an extra space-separated part gives 400. The lower-case method is
        /// still handled as GET.
        /// </summary>
        [Fact]
        public void FileServerServesFilesAndRefusesTheRest()
        {
            var root = TestUtil.NewTempFolder();
            File.WriteAllText(Path.Combine(root.FullName, "Hello.txt"), "hello world");
            root.CreateSubdirectory("sub");
            var port = TestUtil.FreePort();
            var listener = new Listener("HTTP", new HttpServerProtocolHandlerFactory(root));
            listener.Listen(port);
            try
            {
                var ok = Get(port, "GET /Hello.txt HTTP/1.0\r\nHost: x\r\n\r\n");
                Assert.StartsWith("HTTP/1.0 200 OK", ok);
                Assert.Contains("Content-Type: text/plain", ok);
                Assert.Contains("Content-Length: 11", ok);
                Assert.EndsWith("\r\n\r\nhello world", ok);

                Assert.StartsWith("HTTP/1.0 404", Get(port, "get /missing.txt HTTP/1.0\r\n\r\n"));
                Assert.StartsWith("HTTP/1.0 403", Get(port, "GET /sub/ HTTP/1.0\r\n\r\n"));
                Assert.StartsWith("HTTP/1.0 400", Get(port, "GET /a b HTTP/1.0\r\n\r\n"));
                // The outside file sits in the parent folder under a name that begins with the
                // root folder's own name, e.g. root /tmp/abc and file /tmp/abcx.txt. Its full path
                // therefore starts with the root path as a string, yet the request that climbs out
                // with /../ must still get 404.
                var outside = Path.GetFileName(root.FullName) + "x.txt";
                File.WriteAllText(Path.Combine(root.Parent.FullName, outside), "secret");
                Assert.StartsWith("HTTP/1.0 404", Get(port, "GET /../" + outside + " HTTP/1.0\r\n\r\n"));
            }
            finally
            {
                listener.Close();
            }
        }

        /// <summary>
        /// Bytes and strings can be written in any pieces, and ReadLine gives null until a whole
        /// line has arrived. Both CR LF and a lone LF end a line. The three writes give "USER abc",
        /// "PASS x" and an empty line, while "rest" stays buffered because no line end follows it.
        /// </summary>
        [Fact]
        public void LineBufferJoinsLinesSplitAcrossWrites()
        {
            var buffer = new LineBuffer();
            buffer.Write(Encoding.ASCII.GetBytes("USER a"));
            Assert.Null(buffer.ReadLine());
            buffer.Write(Encoding.ASCII.GetBytes("bc\r"));
            buffer.Write("\nPASS x\n\r\nrest");
            Assert.Equal("USER abc", buffer.ReadLine());
            Assert.Equal("PASS x", buffer.ReadLine());
            Assert.Equal("", buffer.ReadLine());
            Assert.Null(buffer.ReadLine());
        }

        /// <summary>
        /// LineReader returns each line as bytes without its CR LF or LF, and an empty array for a
        /// blank line. The final line comes back even without a line end, and null follows once all
        /// input is read.
        /// </summary>
        [Fact]
        public void LineReaderGivesLinesWithoutTheirEnds()
        {
            var reader = new LineReader(Encoding.ASCII.GetBytes("a\r\n\r\n.b\nlast"));
            Assert.Equal("a", Encoding.ASCII.GetString(reader.ReadLine()));
            Assert.Empty(reader.ReadLine());
            Assert.Equal(".b", Encoding.ASCII.GetString(reader.ReadLine()));
            Assert.Equal("last", Encoding.ASCII.GetString(reader.ReadLine()));
            Assert.Null(reader.ReadLine());
        }
    }
}
