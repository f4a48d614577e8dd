/*
 * Defines the WCF duplex contract for remotely controlling the mail server. Every call runs inside
 * a session, and the server pushes transfer, file progress and inbound listing events back through
 * IMailServerControlCallback. Most operations are one-way, so the caller gets no result or fault
 * from them, and outcomes can only come back through callbacks. The two-way operations block until
 * they return a value.
 */
using SolnoRix.EmailTransfer.Interface.DTO;
using System.Collections.Generic;
using System.ServiceModel;

namespace SolnoRix.Client.MailServer.MailServerControl
{
    /// <summary>
    /// A session is required, so the binding must support sessions and duplex callbacks.
    /// </summary>
    [ServiceContract(Namespace = "SolnoRix.Client.MailServer.MailServerControl", 
        SessionMode = SessionMode.Required, CallbackContract = typeof(IMailServerControlCallback))]
    public interface IMailServerControl
    {
        /// <summary>
        /// The other operations keep the default IsInitiating of true, so WCF itself does not force
        /// Login to be called first.
        /// </summary>
        [OperationContract(IsInitiating = true, IsOneWay = true)]
        void Login();

        [OperationContract(IsOneWay = true)]
        void KeepAlive();

        /// <summary>
        /// Close is terminating, so WCF ends the session and closes the channel once this call has
        /// been handled.
        /// </summary>
        [OperationContract(IsTerminating = true, IsOneWay = true)]
        void Close();

        [OperationContract(IsOneWay = true)]
        void StartTransfer();

        [OperationContract(IsOneWay = true)]
        void StopTransfer();

        [OperationContract(IsOneWay = false)]
        bool IsTransferInProgress();

        [OperationContract(IsOneWay = false)]
        IList<EmailUserDTO> ListUsers();

        /// <summary>
        /// This returns nothing, so the listing reaches the client only through a callback such as
        /// InboundEmailListingComplete.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GetInboundEmailListing();

        [OperationContract(IsOneWay = true)]
        void IncomingEmailIsHighPriority(InboundQueueEmailDTO email);

        [OperationContract(IsOneWay = true)]
        void IncomingEmailIsNormalPriority(InboundQueueEmailDTO email);

        [OperationContract(IsOneWay = true)]
        void IncomingEmailIsUnwanted(InboundQueueEmailDTO email);

        [OperationContract(IsOneWay = false)]
        IList<OutboundQueueEmailDto> GetOutboundEmails();

        [OperationContract(IsOneWay = false)]
        IList<OutboundQueueEmailDto> GetOutboundEmailsOnHold();

        [OperationContract(IsOneWay = true)]
        void HoldOutboundEmail(OutboundQueueEmailDto email);

        [OperationContract(IsOneWay = true)]
        void ReleaseOutboundEmail(OutboundQueueEmailDto email);

        [OperationContract(IsOneWay = true)]
        void DeleteOutboundEmail(OutboundQueueEmailDto email);

        /// <summary>
        /// This is two-way and returns an email DTO, so callers use the returned object as the
        /// result.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        OutboundQueueEmailDto StripAttachmentsFromOutboundEmail(OutboundQueueEmailDto email);

        [OperationContract(IsOneWay = true)]
        void ForwardOutboundEmail(OutboundQueueEmailDto email, string recipient);
    }

    /// <summary>
    /// Every callback is one-way, so the server does not wait for the client to handle it.
    /// </summary>
    public interface IMailServerControlCallback
    {
        [OperationContract(IsOneWay = true)]
        void TransferStarting();

        [OperationContract(IsOneWay = true)]
        void TransferComplete();

        [OperationContract(IsOneWay = true)]
        void TransferStatus(string statusMessage);

        [OperationContract(IsOneWay = true)]
        void TransferError(string exceptionMessage);


        [OperationContract(IsOneWay = true)]
        void FileUploadStarting(string username, string fileName, long fileSize);

        /// <summary>
        /// Progress is given as a byte position out of fileSize. For example, 512 of 2048 means a
        /// quarter has been sent.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void FileUploadProgress(string username, string fileName, long fileSize, long currentBytePosition);

        [OperationContract(IsOneWay = true)]
        void FileUploadComplete(string username, string fileName, long fileSize);


        [OperationContract(IsOneWay = true)]
        void FileDownloadStarting(string username, string fileName, long fileSize);

        [OperationContract(IsOneWay = true)]
        void FileDownloadProgress(string username, string fileName, long fileSize, long currentBytePosition);

        [OperationContract(IsOneWay = true)]
        void FileDownloadComplete(string username, string fileName, long fileSize);


        [OperationContract(IsOneWay = true)]
        void InboundEmailListingStarting();

        /// <summary>
        /// This delivers the inbound email listing to the client as a list of DTOs.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void InboundEmailListingComplete(IList<InboundQueueEmailDTO> emails);
    }
}
