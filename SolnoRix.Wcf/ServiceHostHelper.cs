/*
 * Hosts a WCF service type on one address with a binding, optional throttling behavior and
 * optional instance provider all supplied by the caller rather than built from a config object.
 * StartService adds the endpoint and behaviors, hooks logging handlers to the host lifecycle
 * events and opens the host. StopService closes or aborts it, unhooks the handlers and clears the
 * field, so a later StartService builds a fresh host. StartService must come first, since
 * StopService reads the host field directly.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using NLog;

namespace SolnoRix.Wcf
{
    public class ServiceHostHelper<TService, TContract>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private ServiceHost _wcfServiceHost;
        private readonly string _serviceAddress;
        private readonly NetTcpBinding _binding;
        private readonly ServiceThrottlingBehavior _throttlingBehavior;
        private readonly IInstanceProvider _instanceProvider;

        /// <summary>
        /// Address and binding are required and checked here; throttleBehavior and instanceProvider
        /// may be null, and StartService then skips the matching step.
        /// </summary>
        public ServiceHostHelper(string serviceAddress, NetTcpBinding binding, ServiceThrottlingBehavior throttleBehavior = null, IInstanceProvider instanceProvider = null)
        {
            if (serviceAddress == null)
            {
                throw new ArgumentNullException(nameof(serviceAddress));
            }
            if (binding == null)
            {
                throw new ArgumentNullException(nameof(binding));
            }

            _serviceAddress = serviceAddress;
            _binding = binding;
            _throttlingBehavior = throttleBehavior;
            _instanceProvider = instanceProvider;
        }

        public void StartService()
        {
            try
            {
                Logger.Info($"WCF Service binding to {_serviceAddress}");

                _wcfServiceHost = new ServiceHost(typeof(TService));

                _wcfServiceHost.AddServiceEndpoint(
                    typeof(TContract),
                    _binding,
                    _serviceAddress);

                // The supplied throttling behavior is added only when the description has none
                // yet, so an existing ServiceThrottlingBehavior wins and the supplied one is
                // ignored.
                if (_throttlingBehavior != null)
                {
                    var serviceThrottlingBehavior = _wcfServiceHost.Description.Behaviors.Find<ServiceThrottlingBehavior>();

                    if (serviceThrottlingBehavior == null)
                    {
                        _wcfServiceHost.Description.Behaviors.Add(_throttlingBehavior);
                    }
                }

                if (_instanceProvider != null)
                {
                    // Added before Open so the provider is installed on every endpoint while the
                    // dispatchers are built.
                    _wcfServiceHost.Description.Behaviors.Add(new InstanceProviderServiceBehavior(_instanceProvider));
                }

                // Attached before Open so Opening and Opened are logged too.
                _wcfServiceHost.Closed += ServiceHostClosed;
                _wcfServiceHost.Closing += ServiceHostClosing;
                _wcfServiceHost.Faulted += ServiceHostFaulted;
                _wcfServiceHost.Opened += ServiceHostOpened;
                _wcfServiceHost.Opening += ServiceHostOpening;
                _wcfServiceHost.UnknownMessageReceived += ServiceHostUnknownMessageReceived;

                _wcfServiceHost.Open();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // A host that did not open is not left half built, and the caller is told.
                _wcfServiceHost?.Abort();
                throw;
            }
        }

        public void StopService()
        {
            try
            {
                // If StartService never ran or the host was already stopped, reading State throws
                // and the catch below only logs it. Otherwise a faulted host is aborted, one
                // closing or closed is skipped, and any other is closed gracefully.
                switch (_wcfServiceHost.State)
                {
                    case CommunicationState.Faulted:
                        _wcfServiceHost.Abort();
                        break;
                    case CommunicationState.Closing:
                    case CommunicationState.Closed:
                        break;
                    default:
                        _wcfServiceHost.Close();
                        break;
                }

                // Unhooking leaves the discarded host with no reference back to this object.
                _wcfServiceHost.Closed -= ServiceHostClosed;
                _wcfServiceHost.Closing -= ServiceHostClosing;
                _wcfServiceHost.Faulted -= ServiceHostFaulted;
                _wcfServiceHost.Opened -= ServiceHostOpened;
                _wcfServiceHost.Opening -= ServiceHostOpening;
                _wcfServiceHost.UnknownMessageReceived -= ServiceHostUnknownMessageReceived;

                _wcfServiceHost = null;
            }
            catch (Exception ex)
            {
                // Errors while stopping are logged and not rethrown, so StopService does not
                // throw.
                Logger.Error(ex);
            }
        }

        private static void ServiceHostUnknownMessageReceived(object sender, UnknownMessageReceivedEventArgs e)
        {
            // This handler is static and uses no instance state; the null-conditional means a null
            // e yields an empty value in the logged text.
            Logger.Info($"Unknown Message Received: {e?.Message}");
        }

        private void ServiceHostOpening(object sender, EventArgs e)
        {
            Logger.Info($"Opening: {_serviceAddress}");
        }

        private void ServiceHostOpened(object sender, EventArgs e)
        {
            Logger.Info($"Opened: {_serviceAddress}");
        }

        private void ServiceHostFaulted(object sender, EventArgs e)
        {
            Logger.Info($"Faulted: {_serviceAddress}");
        }

        private void ServiceHostClosing(object sender, EventArgs e)
        {
            Logger.Info($"Closing: {_serviceAddress}");
        }

        private void ServiceHostClosed(object sender, EventArgs e)
        {
            Logger.Info($"Closed: {_serviceAddress}");
        }
    }
}
