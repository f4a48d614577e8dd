/*
 * Defines the contract for a client that runs email transfer sessions and reports their progress
 * through events: transfer start, completion, status and errors, file upload and download stages,
 * received email files, and inbound listing. Callers start or stop a transfer, prepare outbound
 * zip files, and mark a queued inbound email as high priority, normal priority or unwanted.
 */
using System;
using SolnoRix.Client.MailServer.Events;
using SolnoRix.EmailTransfer.Interface.DTO;

namespace SolnoRix.Client.MailServer.Transfer
{
    public interface IEmailTransferClient
    {
        event EventHandler TransferStarting;

        event EventHandler TransferComplete;

        event TransferStatusEventHandler TransferStatus;

        event TransferStatusEventHandler TransferError;

        event FileTransferStatusEventHandler FileUploadStarting;

        event FileTransferStatusEventHandler FileUploadProgress;

        event FileTransferStatusEventHandler FileUploadComplete;

        event FileTransferStatusEventHandler FileDownloadStarting;

        event FileTransferStatusEventHandler FileDownloadProgress;

        event FileTransferStatusEventHandler FileDownloadComplete;

        event EmailFileReceivedEventHandler EmailFileReceived;

        event EventHandler InboundEmailListingStarting;

        event InboundEmailListingCompleteEventHandler InboundEmailListingComplete;

        bool IsTransferInProgress { get; }

        /// <summary>
        /// The TransferType value chooses between a full send-and-receive run and fetching only the
        /// inbound email listing.
        /// </summary>
        void StartTransfer(TransferType transferType);
        void StopTransfer();
        void PrepareOutboundZipFiles();
        /// <summary>
        /// These three methods each take one queued inbound email and mirror the three
        /// IncomingEmailUserChoice values.
        /// </summary>
        void IncomingEmailIsHighPriority(InboundQueueEmailDTO email);
        void IncomingEmailIsNormalPriority(InboundQueueEmailDTO email);
        void IncomingEmailIsUnwanted(InboundQueueEmailDTO email);
    }

    public enum IncomingEmailUserChoice
    {
        HighPriority,
        NormalPriority,
        Unwanted
    }

    public enum TransferType
    {
        /// <summary>
        /// Values start at 1, so default(TransferType), which is 0, matches neither member.
        /// </summary>
        SendAndReceiveEmails = 1,
        GetInboundEmailListing = 2
    }
}
