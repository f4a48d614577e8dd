/*
 * Data contracts passed through the email transfer service: user records, queued email headers and
 * the file descriptors those headers point to. QueueEmailDTO holds the shared header fields and an
 * EmailFileDTO. Its inbound and outbound subclasses extend it, and EmailUserDTO extends UserDTO
 * with folder counts.
 */
using System;
using System.Runtime.Serialization;

namespace SolnoRix.EmailTransfer.Interface.DTO
{
    [DataContract()]
    public class UserDTO
    {
        [DataMember()]
        public string UserName { get; set; }
        [DataMember()]
        public string Password { get; set; }
        [DataMember()]
        public string EmailAddress { get; set; }
        [DataMember()]
        public bool IsClientAdmin { get; set; }
        /// <summary>
        /// Decimal keeps the balance free of binary floating-point rounding.
        /// </summary>
        [DataMember()]
        public decimal PrePayAccountBalance { get; set; }
    }

    /// <summary>
    /// As a data contract subclass, it serializes the inherited user fields along with its own
    /// counts.
    /// </summary>
    [DataContract()]
    public class EmailUserDTO : UserDTO
    {
        [DataMember()]
        public int InboxCount { get; set; }
        [DataMember()]
        public int OutboxCount { get; set; }
        [DataMember()]
        public int SentItemCount { get; set; }
    }

    [DataContract()]
    public class QueueEmailDTO
    {
        [DataMember()]
        public string From { get; set; }
        [DataMember()]
        public string To { get; set; }
        [DataMember()]
        public string Subject { get; set; }
        [DataMember()]
        public DateTime Date { get; set; }
        /// <summary>
        /// Links the header to the file descriptor that the transfer operations take and return.
        /// </summary>
        [DataMember()]
        public EmailFileDTO File { get; set; }
    }

    [DataContract()]
    public class EmailFileDTO
    {
        [DataMember()]
        public string UserEmailAddress { get; set; }
        [DataMember()]
        public string FileName { get; set; }
        /// <summary>
        /// Kept as a long, the same type as the startbyte offsets used by the transfer operations.
        /// </summary>
        [DataMember()]
        public long FileSize { get; set; }
    }

    [DataContract()]
    public class OutboundQueueEmailDto : QueueEmailDTO
    {
        /// <summary>
        /// A public field rather than a property; DataMember serializes it the same way.
        /// </summary>
        [DataMember()]
        public OutboundQueueEmailAction Action;
    }

    [DataContract()]
    public enum OutboundQueueEmailAction
    {
        /// <summary>
        /// Values start at 1, so a default zero value matches no member.
        /// </summary>
        [EnumMember()]Transer = 1,
        [EnumMember()]Hold = 2,
    }

    [DataContract()]
    public class InboundQueueEmailDTO : QueueEmailDTO
    {
        public bool HighPriority { get; set; }
    }

}
