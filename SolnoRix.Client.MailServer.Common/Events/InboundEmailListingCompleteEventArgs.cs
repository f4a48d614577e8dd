/*
 * Carries the inbound queue emails passed to the constructor. The list is held as given, not
 * copied.
 */
using System;
using System.Collections.Generic;
using SolnoRix.EmailTransfer.Interface.DTO;

namespace SolnoRix.Client.MailServer.Events
{
    public class InboundEmailListingCompleteEventArgs : EventArgs
    {
        public IList<InboundQueueEmailDTO> Emails { get; private set; }

        public InboundEmailListingCompleteEventArgs(IList<InboundQueueEmailDTO> emails)
        {
            Emails = emails;
        }
    }
}
