/*
 * Supplies WCF with control service instances. Each GetInstance call builds a new
 * MailServerControlService around the single transfer client given to the provider, so every
 * session shares that client and its events. ReleaseInstance disposes an instance only when it
 * implements IDisposable and otherwise does nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

using NLog;

using SolnoRix.Client.MailServer.Transfer;

namespace SolnoRix.Client.MailServer.MailServerControl {

    internal class MailServerControlInstanceProvider : IInstanceProvider {
        private readonly IEmailTransferClient _emailTransferClient;

        public MailServerControlInstanceProvider(IEmailTransferClient emailTransferClient) {
            _emailTransferClient = emailTransferClient;
        }

        /// <summary>
        /// Both overloads log and construct the service the same way. Construction reads
        /// OperationContext.Current, so these methods are meant to be called by WCF during
        /// dispatch.
        /// </summary>
        public object GetInstance(InstanceContext instanceContext, Message message) {
            Logger.Debug(string.Format("Providing a MailServerControlService instance for message: {0}", message.GetType()));
            return new MailServerControlService(_emailTransferClient);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Justification: Not used, required for interface implementation.")]
        public object GetInstance(InstanceContext instanceContext) {
            Logger.Debug("Providing a MailServerControlService instance");
            return new MailServerControlService(_emailTransferClient);
        }

        public void ReleaseInstance(InstanceContext instanceContext, object instance) {
            Logger.Debug(string.Format("Releasing a MailServerControlService instance: {0}", instance));
            var disposable = instance as IDisposable;
            if(disposable != null) {
                disposable.Dispose();
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
