/*
 * Wraps one Windows service, looked up by name once at construction, to read its display name and
 * status and to start or stop it. The constructor scans the installed services and keeps a
 * controller, or null if none matches. Every public member then checks for null and either does
 * nothing or returns a fallback. Start and stop calls block until the target state is reached.
 */
using System;
using System.ServiceProcess;

namespace SolnoRix.ServiceProcess
{
    public class ServiceProcessHelper
    {
        /// <summary>
        /// Null when no installed service matched the name at construction; it is never reassigned
        /// afterwards.
        /// </summary>
        private readonly ServiceController _serviceController;

        public string ServiceName { get; private set; }

        public ServiceProcessHelper(string serviceName)
        {
            ServiceName = serviceName;
            // ServiceName must be assigned first, because the lookup compares installed names
            // against it.
            _serviceController = GetServiceController();
        }

        public bool IsServiceFound
        {
            get { return _serviceController != null; }
        }

        public string GetServiceDisplayName()
        {
            return _serviceController != null
                       ? _serviceController.DisplayName
                       : string.Empty;
        }

        public string GetServiceStatus()
        {
            if (_serviceController != null)
            {
                // Status is cached by the controller; Refresh reads the service's state now.
                _serviceController.Refresh();
            }
            // "Unknown" stands for a service that was not found, not for a state the service
            // reported.
            return _serviceController != null
                       ? _serviceController.Status.ToString()
                       : "Unknown";
        }

        public void StartService()
        {
            if (_serviceController != null)
            {
                // Only these two states trigger a start; Running or any pending state is left
                // alone. A paused service is continued, since Start works only on a stopped one.
                if ((_serviceController.Status == ServiceControllerStatus.Stopped)
                    || (_serviceController.Status == ServiceControllerStatus.Paused))
                {
                    if (_serviceController.Status == ServiceControllerStatus.Paused)
                    {
                        _serviceController.Continue();
                    }
                    else
                    {
                        _serviceController.Start();
                    }
                    // Throws a timeout exception if Running is not reached within sixty seconds.
                    _serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 60));
                }
            }
        }

        public void StopService()
        {
            if (_serviceController != null)
            {
                if (_serviceController.Status != ServiceControllerStatus.Stopped)
                {
                    // Stop is requested for every state other than Stopped, including Paused and
                    // the pending states.
                    _serviceController.Stop();
                    _serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 60));
                }
            }
        }

        private ServiceController GetServiceController()
        {
            var services = ServiceController.GetServices();

            foreach (var service in services)
            {
                // The match ignores case, so "spooler" finds a service registered as "Spooler".
                if (service.ServiceName.Equals(ServiceName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return new ServiceController(ServiceName);
                }
            }
            return null;
        }
    }
}
