/*
 * Reports the caller's address and port for the WCF operation now running on this thread as
 * address:port, falling back to "[Unknown-IP]" when there is no operation context, no remote
 * endpoint property or any exception.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SolnoRix.Wcf
{
    public static class RemoteEndpointHelper
    {
        public static string GetClientIpAddressDetails()
        {
            string result = "[Unknown-IP]";
            
            try
            {
                if (OperationContext.Current != null)
                {
                    OperationContext context = OperationContext.Current;

                    if (context.IncomingMessageProperties != null)
                    {
                        RemoteEndpointMessageProperty messageProperty = context.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;

                        if (messageProperty != null)
                        {
                            result = $"{messageProperty.Address}:{messageProperty.Port}";
                        }
                    }
                }
            }
            catch (Exception)
            { }
            
            return result;
        }
    }
}
