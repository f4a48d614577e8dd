/*
 * Accepts TCP connections on one port for all local addresses and gives each a ClientSession with
 * a fresh handler from the factory. Listen binds the socket and starts the first asynchronous
 * accept; every accept callback registers the new session, starts it and arms the next accept.
 * Sessions stay in a shared list until their Closed event removes them. Close shuts every
 * remaining session and then the listening socket, and it does this only once.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

using SolnoRix.Network.Protocol;
using SolnoRix.Utility;

namespace SolnoRix.Network.SocketServer
{
    public class Listener
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly string _serviceName;
        private readonly IProtocolHandlerFactory _protocolHandlerFactory;
        private int _listenPort;
        private IPAddress _listenAddress;
        private Socket _listenSocket;
        private bool _closed;
        /// <summary>
        /// Open sessions; accept callbacks and session callbacks run on different threads, so the
        /// list is locked on itself for every change.
        /// </summary>
        private readonly List<ClientSession> _clientSessions = new List<ClientSession>();

        public Listener
        (
            string serviceName,
            IProtocolHandlerFactory protocolHandlerFactory
        )
        {
            _serviceName = serviceName;
            _protocolHandlerFactory = protocolHandlerFactory;
        }

        public void Listen(int port)
        {
            _listenAddress = IPAddress.Any;
            _listenPort = port;

            try
            {
                _listenSocket = new Socket(_listenAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                _listenSocket.Bind(new IPEndPoint(_listenAddress, _listenPort));
                // Up to 50 connections can wait in the backlog before they are accepted.
                _listenSocket.Listen(50);
                _listenSocket.BeginAccept(ListenSocketAccept, _listenSocket);

                Logger.Info("{0} service listening on port {1}", _serviceName, _listenPort);
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
                _listenSocket = null;
                // The caller must know that nothing listens, e.g. when the port is in use.
                throw;
            }
        }

        private void ListenSocketAccept(IAsyncResult ar)
        {           
            try
            {
                var clientSocket = _listenSocket.EndAccept(ar);
                if(clientSocket != null)
                {
                    // Each connection gets its own handler, since a handler keeps its line buffer
                    // and response state for one client only.
                    var protocolHandler = _protocolHandlerFactory.GetProtocolHandler();

                    var clientSession = new ClientSession(clientSocket, protocolHandler);
                    Logger.Info("Client connected from IP: {0}", clientSession.ClientIpAddressString);
                    clientSession.Closed += ClientSessionClosed;
                    // The session is added before StartHandshake, so one that fails and raises
                    // Closed straight away is found and removed rather than being added afterwards
                    // and left in the list.
                    lock(_clientSessions)
                    {
                        _clientSessions.Add(clientSession);
                    }
                    clientSession.StartHandshake();
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex, "Accepting client connection");
            }
            // The next accept is armed even when this one failed, so one bad connection does not
            // stop the listener; if arming fails, _listenSocket becomes null and no further
            // connections are accepted.
            try
            {
                _listenSocket.BeginAccept(ListenSocketAccept, _listenSocket);
            }
            catch(Exception ex)
            {
                Logger.Error(ex, "Restarting listening");
                _listenSocket = null;
            }
        }

        /// <summary>
        /// Raised from session threads, so removal can run concurrently with accepts; the list is
        /// only changed under its lock.
        /// </summary>
        private void ClientSessionClosed(object sender, EventArgs e)
        {
            try
            {
                var session = (ClientSession)sender;
                RemoveClientSession(session);
            }
            catch(Exception ex)
            {
                Logger.Error(ex, "Client session closed");
            }
        }

        private void RemoveClientSession(ClientSession clientSession)
        {
            try
            {
                lock(_clientSessions)
                {
                    // The Contains check makes repeated removal harmless when a session raises
                    // Closed more than once.
                    if(_clientSessions.Contains(clientSession))
                    {
                        _clientSessions.Remove(clientSession);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex, "Removing client session");
            }
        }

        public void Close()
        {
            // A second call returns here, so sessions and the socket are shut only once.
            if(_closed)
            {
                return;
            }
            _closed = true;
            // Close raises Closed, which normally removes the session already; the explicit
            // removal keeps the loop advancing if the event did not. Both run on this thread, so
            // they take the lock again inside it.
            lock(_clientSessions)
            {
                while(_clientSessions.Count > 0)
                {
                    // The first entry is always taken because Close and the removal drop it each
                    // pass, so the loop ends when the list is empty.
                    var session = _clientSessions[0];
                    session.Close();
                    RemoveClientSession(session);
                }
            }
            // The listening socket is shut only after every session in the list has been closed.
            SocketUtility.SafeShutdownClose(ref _listenSocket);
        }

    }
}
