/*
 * Plugs one supplied instance provider into every endpoint of a WCF service host, so the host asks
 * that provider for service objects instead of creating them itself. The host calls
 * ApplyDispatchBehavior once its dispatchers exist; AddBindingParameters and Validate do nothing.
 */
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace SolnoRix.Wcf
{
    public class InstanceProviderServiceBehavior : IServiceBehavior
    {
        private readonly IInstanceProvider _instanceProvider;

        public InstanceProviderServiceBehavior(IInstanceProvider instanceProvider)
        {
            _instanceProvider = instanceProvider;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            // Only ChannelDispatcher entries carry endpoints; any other ChannelDispatcherBase
            // fails the as-cast and is skipped. The same provider instance is shared by all
            // endpoints.
            foreach (ChannelDispatcherBase channelDispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                ChannelDispatcher channelDispatcher = channelDispatcherBase as ChannelDispatcher;

                if (channelDispatcher != null)
                {
                    foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
                    {
                        endpointDispatcher.DispatchRuntime.InstanceProvider = _instanceProvider;
                    }
                }
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {
            
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            
        }
    }
}
