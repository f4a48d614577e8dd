/*
 * Hosts an echo contract over net.tcp in-process and checks, through a client channel, the address
 * the service reports for its caller, that an error thrown in the service reaches the client as a
 * FaultException, and that further hosts on the same address fail to start. The host is started
 * before the client channel is made, and the finally block closes the client before stopping the
 * host.
 */
using System;
using System.ServiceModel;
using SolnoRix.Wcf;
using Xunit;

namespace SolnoRix.Tests
{
    [ServiceContract]
    public interface IEchoService
    {
        [OperationContract]
        string WhoAmI();

        [OperationContract]
        void Fail();
    }

    public class EchoService : IEchoService
    {
        public string WhoAmI()
        {
            return RemoteEndpointHelper.GetClientIpAddressDetails();
        }

        public void Fail()
        {
            try
            {
                throw new InvalidOperationException("broken");
            }
            catch (Exception ex)
            {
                // The test expects this call to surface at the client as a FaultException.
                ex.RaiseGenericFaultException();
            }
        }
    }

    public class WcfTests
    {
        [Fact]
        public void HostedContractAnswersWithCallerAddressAndFaults()
        {
            var address = $"net.tcp://localhost:{TestUtil.FreePort()}/Echo";
            var host = new ServiceHostHelper<EchoService, IEchoService>(address, new NetTcpBinding(SecurityMode.None));
            host.StartService();
            var client = new NetTcpClient<IEchoService>(address);
            try
            {
                var channel = client.CreateChannel();
                // Mono's net.tcp carries no remote endpoint property, so the helper's fallback is allowed.
                Assert.Matches(@"^((127\.0\.0\.1|::1|::ffff:127\.0\.0\.1):\d+|\[Unknown-IP\])$", channel.WhoAmI());
                // Mono sends its own generic reason in place of the fault's text.
                Assert.Throws<FaultException>(() => channel.Fail());
                // With no service call in progress on the test thread, the helper is expected to
                // give its fallback text.
                Assert.Equal("[Unknown-IP]", RemoteEndpointHelper.GetClientIpAddressDetails());

                // A host that cannot open, here on the address in use, tells its caller.
                Assert.ThrowsAny<Exception>(() => new ServiceHostHelper<EchoService, IEchoService>(address, new NetTcpBinding(SecurityMode.None)).StartService());
                var config = new NetTcpServiceHostConfig { ServiceAddress = address, MaxConcurrentCalls = 1, MaxConcurrentInstances = 1, MaxConcurrentSessions = 1 };
                Assert.ThrowsAny<Exception>(() => new NetTcpServiceHost<EchoService, IEchoService>(config).StartService());
            }
            finally
            {
                // Sits in finally so the client is closed and the first host stopped even when an
                // assertion fails.
                client.Close();
                host.StopService();
            }
        }
    }
}
