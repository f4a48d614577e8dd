/*
 * Drives one accepted socket through alternating asynchronous receive and send steps, with the
 * protocol handler deciding what to send. After each receive the bytes go to the handler's Write
 * and its Read is checked; pending output is sent, otherwise another receive starts. After each
 * send the handler is asked for more output unless it reports finished or the send transmitted
 * nothing. In those cases, or on any error, Close shuts the socket and raises Closed. Each
 * callback starts exactly one next operation, so the shared receive buffer is never used by two
 * operations at once.
 */
using System;
using System.Net;
using System.Net.Sockets;

using SolnoRix.Network.Protocol;
using SolnoRix.Utility;

namespace SolnoRix.Network.SocketServer
{
    public class ClientSession : IDisposable
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly IProtocolHandler _protocolHandler;
        
        /// <summary>
        /// Receive buffer reused by every BeginReceive; the received bytes are copied out before
        /// the next receive can start.
        /// </summary>
        private readonly byte[] _buffer = new byte[4096];
        private Socket _clientSocket;
        private bool _disposed;

        public ClientSession
        (
            Socket clientSocket,
            IProtocolHandler protocolHandler
        )
        {
            _clientSocket = clientSocket;
            _protocolHandler = protocolHandler;

            ClientIpAddressString = GetClientIpAddress(clientSocket);
        }

        public string ClientIpAddressString
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns an empty string when the remote endpoint cannot be read as an IPEndPoint, so the
        /// constructor does not throw over it.
        /// </summary>
        private string GetClientIpAddress(Socket clientSocket)
        {
            try
            {
                return ((IPEndPoint)clientSocket.RemoteEndPoint).Address.ToString();
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Lets the handler speak first: output it already holds is sent before anything is
        /// received; the HTTP handler holds none at this point, so a receive starts.
        /// </summary>
        public void StartHandshake()
        {
            var data = _protocolHandler.Read();
            if(data != null)
            {
                SendDataToClient(data);
                return;
            }
            GetDataFromClient();
        }

        private void SendDataToClient(byte[] data)
        {
            _clientSocket.BeginSend(data, 0, data.Length, SocketFlags.None, DataSentToClient, _clientSocket);
        }

        private void DataSentToClient(IAsyncResult ar)
        {
            try
            {
                var sent = _clientSocket.EndSend(ar);
                // A zero-byte send or a finished protocol ends the session, so a handler must set
                // IsProtocolFinished only after its last data has been handed out by Read.
                if(sent > 0 && !_protocolHandler.IsProtocolFinished)
                {
                    // The handler may still hold output after a send; if it has none, the session
                    // waits for more input.
                    byte[] data = _protocolHandler.Read();
                    if(data != null)
                    {
                        SendDataToClient(data);
                        return;
                    }
                    GetDataFromClient();
                    return;
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
            }
            Close();
        }

        private void GetDataFromClient()
        {
            _clientSocket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, DataReceivedFromClient, _clientSocket);
        }

        private void DataReceivedFromClient(IAsyncResult ar)
        {
            try
            {
                var read = _clientSocket.EndReceive(ar);
                // Zero bytes means the peer closed its side, which ends the session the same way
                // an error does.
                if(read > 0)
                {
                    // Only the received count is copied, for example 120 of the 4096 buffer bytes,
                    // so the handler never sees bytes left over from an earlier receive.
                    var buffer = new Byte[read];
                    Array.Copy(_buffer, buffer, read);
                    _protocolHandler.Write(buffer);
                    byte[] data = _protocolHandler.Read();
                    if(data != null)
                    {
                        SendDataToClient(data);
                        return;
                    }
                    GetDataFromClient();
                    return;
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
            }
            Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalization passes false, so the socket is closed only by an explicit Dispose, and
        /// _disposed turns a second Dispose into a no-op.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if(!_disposed)
            {
                if(disposing)
                {
                    Close();
                }
            }
            _disposed = true;
        }

        ~ClientSession()
        {
            Dispose(false);
        }
        
        public event EventHandler Closed;

        /// <summary>
        /// Close can run more than once, from Dispose, from Listener.Close and from a failing
        /// callback, and it raises Closed each time; the listener's removal tolerates the repeat.
        /// </summary>
        public void Close()
        {
            try
            {
                SocketUtility.SafeShutdownClose(ref _clientSocket);
                if(Closed != null)
                {
                    Closed(this, new EventArgs());
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
