/*
 * Settings read by NetTcpServiceHost.StartService; the two nullable values get defaults there,
 * while the address and three throttling limits are used as given.
 */
namespace SolnoRix.Wcf
{
    public class NetTcpServiceHostConfig
    {
        public int? ListenBacklog { get; set; }
        public int? IdleSessionTimeoutMinutes { get; set; }
        public string ServiceAddress { get; set; }
        public int MaxConcurrentCalls { get; set; }
        public int MaxConcurrentSessions { get; set; }
        public int MaxConcurrentInstances { get; set; }
    }
}
