/*
 * Carries one status message text, set once in the constructor.
 */
using System;

namespace SolnoRix.Client.MailServer.Events
{
    public class TransferStatusEventArgs : EventArgs
    {
        public TransferStatusEventArgs(string statusMessage)
        {
            StatusMessage = statusMessage;
        }

        public string StatusMessage { get; private set; }
    }
}
