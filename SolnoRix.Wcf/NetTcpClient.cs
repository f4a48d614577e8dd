/*
 * Builds client channels to one net.tcp address with an unsecured, buffered binding whose open,
 * send and receive timeouts are all 90 seconds. Each CreateChannel or CreateDuplexChannel call
 * first runs Close on the previous factory and then stores the new one in the single factory
 * field, so only the latest factory is held. Dispose closes that factory; the finalizer only marks
 * the object disposed.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SolnoRix.Wcf
{
    public class NetTcpClient<T> : IDisposable
    {
        private ChannelFactory<T> _channelFactory;
        private readonly EndpointAddress _serviceEndpointAddress;
        private bool _disposed;

        public NetTcpClient(string wcfServiceUri)
        {
            _serviceEndpointAddress = new EndpointAddress(wcfServiceUri);
        }

        public T CreateChannel()
        {
            // A factory made by an earlier call is closed, not left open.
            Close();
            _channelFactory = new ChannelFactory<T>(GetNetTcpBinding(), _serviceEndpointAddress);

            return _channelFactory.CreateChannel();
        }

        public T CreateDuplexChannel(object callbackObject)
        {
            // As in CreateChannel, the earlier factory is closed first; the callback object
            // receives the calls the service makes back over the duplex channel.
            Close();
            _channelFactory = new DuplexChannelFactory<T>(callbackObject, GetNetTcpBinding(), _serviceEndpointAddress);

            return _channelFactory.CreateChannel();
        }

        public void Close()
        {
            if (_channelFactory == null)
            {
                return;
            }

            // A faulted factory cannot be closed gracefully, so it is aborted; one already closing
            // or closed is left alone; any other state gets a normal Close.
            switch (_channelFactory.State)
            {
                case CommunicationState.Faulted:
                    _channelFactory.Abort();
                    break;
                case CommunicationState.Closing:
                case CommunicationState.Closed:
                    break;
                default:
                    _channelFactory.Close();
                    break;
            }
        }

        private static NetTcpBinding GetNetTcpBinding()
        {
            return new NetTcpBinding(SecurityMode.None)
            {
                TransferMode = TransferMode.Buffered,
                OpenTimeout = new TimeSpan(0, 0, 90),
                SendTimeout = new TimeSpan(0, 0, 90),
                ReceiveTimeout = new TimeSpan(0, 0, 90),
            };
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Close();
                }
            }

            _disposed = true;
        }

        ~NetTcpClient()
        {
            Dispose(false);
        }
    }
}
