/*
 * Hosts a WCF service type on one net.tcp address using settings from a NetTcpServiceHostConfig,
 * with an optional instance provider for creating service objects. StartService builds the
 * binding, endpoint, throttling and instance behaviors, hooks logging handlers to the host's
 * lifecycle events and opens the host. StopService closes or aborts it, unhooks the handlers and
 * drops the reference, so it must follow a StartService call. Lifecycle events go to the NLog
 * logger at Info level.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using NLog;

namespace SolnoRix.Wcf
{
    public class NetTcpServiceHost<TService, TContract>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private ServiceHost _serviceHost;
        private readonly NetTcpServiceHostConfig _serviceHostConfig;
        private readonly IInstanceProvider _instanceProvider;

        /// <summary>
        /// instanceProvider may be null, in which case no instance behavior is added and the host
        /// creates service objects itself.
        /// </summary>
        public NetTcpServiceHost(NetTcpServiceHostConfig config, IInstanceProvider instanceProvider = null)
        {
            _serviceHostConfig = config;
            _instanceProvider = instanceProvider;
        }

        public void StartService()
        {
            try
            {
                // Null config values fall back to defaults: a listen backlog of 25 and an idle
                // session timeout of 5 minutes, so IdleSessionTimeoutMinutes = null gives a
                // ReceiveTimeout of 00:05:00.
                var binding = new NetTcpBinding(SecurityMode.None)
                {
                    ListenBacklog = _serviceHostConfig.ListenBacklog ?? 25,
                    TransferMode = TransferMode.Buffered,
                    ReceiveTimeout = TimeSpan.FromMinutes(_serviceHostConfig.IdleSessionTimeoutMinutes ?? 5)
                };

                Logger.Info($"WCF Service binding to {_serviceHostConfig.ServiceAddress}");

                _serviceHost = new ServiceHost(typeof(TService));

                _serviceHost.AddServiceEndpoint(
                    typeof(TContract),
                    binding,
                    _serviceHostConfig.ServiceAddress);

                // Limits from the config are applied only when the description carries no
                // ServiceThrottlingBehavior yet; an existing one is kept unchanged.
                var serviceThrottlingBehavior = _serviceHost.Description.Behaviors.Find<ServiceThrottlingBehavior>();

                if (serviceThrottlingBehavior == null)
                {
                    serviceThrottlingBehavior = new ServiceThrottlingBehavior
                    {
                        MaxConcurrentCalls = _serviceHostConfig.MaxConcurrentCalls,
                        MaxConcurrentSessions = _serviceHostConfig.MaxConcurrentSessions,
                        MaxConcurrentInstances = _serviceHostConfig.MaxConcurrentInstances
                    };

                    _serviceHost.Description.Behaviors.Add(serviceThrottlingBehavior);
                }

                // Added before Open so its ApplyDispatchBehavior runs while the endpoint
                // dispatchers are being built.
                if (_instanceProvider != null)
                {
                    _serviceHost.Description.Behaviors.Add(new InstanceProviderServiceBehavior(_instanceProvider));
                }

                // Handlers are attached before Open so the Opening and Opened events are logged
                // too.
                _serviceHost.Closed += ServiceHostClosed;
                _serviceHost.Closing += ServiceHostClosing;
                _serviceHost.Faulted += ServiceHostFaulted;
                _serviceHost.Opened += ServiceHostOpened;
                _serviceHost.Opening += ServiceHostOpening;
                _serviceHost.UnknownMessageReceived += ServiceHostUnknownMessageReceived;

                _serviceHost.Open();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // A host that did not open is not left half built, and the caller is told.
                _serviceHost?.Abort();
                throw;
            }
        }

        public void StopService()
        {
            try
            {
                // If StartService has not run or the host was already stopped, the field is null
                // and reading State throws; the catch below only logs that. Otherwise the state
                // choice matches NetTcpClient.Close: abort when faulted, leave closing or closed
                // alone, close gracefully in any other state.
                switch (_serviceHost.State)
                {
                    case CommunicationState.Faulted:
                        _serviceHost.Abort();
                        break;
                    case CommunicationState.Closing:
                    case CommunicationState.Closed:
                        break;
                    default:
                        _serviceHost.Close();
                        break;
                }

                // Unhooking the handlers leaves the discarded host with no reference back to this
                // object.
                _serviceHost.Closed -= ServiceHostClosed;
                _serviceHost.Closing -= ServiceHostClosing;
                _serviceHost.Faulted -= ServiceHostFaulted;
                _serviceHost.Opened -= ServiceHostOpened;
                _serviceHost.Opening -= ServiceHostOpening;
                _serviceHost.UnknownMessageReceived -= ServiceHostUnknownMessageReceived;

                _serviceHost = null;
            }
            catch (Exception ex)
            {
                // Failures while stopping are logged and swallowed, so StopService does not throw.
                Logger.Error(ex);
            }
        }

        private static void ServiceHostUnknownMessageReceived(object sender, UnknownMessageReceivedEventArgs e)
        {
            Logger.Info($"Unknown Message Received: {e.Message}");
        }

        private void ServiceHostOpening(object sender, EventArgs e)
        {
            Logger.Info($"Opening: {_serviceHostConfig.ServiceAddress}");
        }

        private void ServiceHostOpened(object sender, EventArgs e)
        {
            Logger.Info($"Opened: {_serviceHostConfig.ServiceAddress}");
        }

        private void ServiceHostFaulted(object sender, EventArgs e)
        {
            Logger.Info($"Faulted: {_serviceHostConfig.ServiceAddress}");
        }

        private void ServiceHostClosing(object sender, EventArgs e)
        {
            Logger.Info($"Closing: {_serviceHostConfig.ServiceAddress}");
        }

        private void ServiceHostClosed(object sender, EventArgs e)
        {
            Logger.Info($"Closed: {_serviceHostConfig.ServiceAddress}");
        }
    }
}
