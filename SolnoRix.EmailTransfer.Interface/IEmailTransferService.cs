/*
 * WCF contract for a session-bound client that signs in, lists users and queued inbound email,
 * marks incoming files by priority, and moves email files in both directions. Files move in
 * pieces: GetEmailData takes a long byte offset, and InitialiseStoreEmail returns one through its
 * out parameter. Close is the only terminating operation, so the session ends with it.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using SolnoRix.EmailTransfer.Interface.DTO;
using System.Collections.Generic;

namespace SolnoRix.EmailTransfer.Interface
{
    /// <summary>
    /// SessionMode.Required needs a session-capable binding, which lets state set by one call carry
    /// over to later calls on the same channel.
    /// </summary>
    [ServiceContract(Namespace = "SolnoRix", SessionMode = SessionMode.Required, Name = "IEmailTransferService")]
    public interface IEmailTransferService
    {
        [OperationContract(Action = "Authenticate", IsOneWay = false, IsInitiating = true)]
        bool Authenticate(Guid installationId, string clientVersion, string machineName, string clrVersion, string osVersion);

        /// <summary>
        /// One-way and terminating: the client gets no reply, and no further calls can use this
        /// session.
        /// </summary>
        [OperationContract(Action = "Close", IsOneWay = true, IsTerminating = true)]
        void Close();

        [OperationContract(Action = "ListUsers", IsOneWay = false)]
        IList<UserDTO> ListUsers();

        [OperationContract()]
        IList<InboundQueueEmailDTO> ListInboundEmails();

        /// <summary>
        /// One-way calls return once the message is sent, so the client gets no result back for the
        /// file name.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void IncomingEmailIsHighPriority(string fileName);
        [OperationContract(IsOneWay = true)]
        void IncomingEmailIsNormalPriority(string fileName);
        [OperationContract(IsOneWay = true)]
        void IncomingEmailIsUnwanted(string fileName);

        [OperationContract(Action = "GetNextEmailDetails", IsOneWay = false)]
        EmailFileDTO GetNextEmailDetails();

        [OperationContract(Action = "InitialiseGetEmail", IsOneWay = true)]
        void InitialiseGetEmail(EmailFileDTO email);

        /// <summary>
        /// The long offset lets the caller ask for a file in pieces and resume from any point.
        /// </summary>
        [OperationContract(Action = "GetEmailData", IsOneWay = false)]
        byte[] GetEmailData(long startbyte);

        [OperationContract(Action = "AcknowledgeGetEmail", IsOneWay = true)]
        void AcknowledgeGetEmail(EmailFileDTO email);


        [OperationContract(Action = "InitialiseStoreEmail", IsOneWay = false)]
        InitialiseStoreEmailReturn InitialiseStoreEmail(EmailFileDTO email, out long startbyte);

        [OperationContract(Action = "StoreEmailData", IsOneWay = false)]
        long StoreEmailData(byte[] data);
    }
}

namespace SolnoRix.EmailTransfer.Interface.DTO
{
    /// <summary>
    /// Values start at 1, so an unset zero value matches none of these outcomes.
    /// </summary>
    [DataContract()]
    public enum InitialiseStoreEmailReturn
    {
        [EnumMember()]
        OK = 1,
        [EnumMember()]
        TooLarge = 2,
        [EnumMember()]
        InsufficientCredit = 3,
        [EnumMember()]
        ServerError = 4
    }
}
