/*
 * Carries the email file passed to the constructor to a handler.
 */
using System;
using System.IO;

namespace SolnoRix.Client.MailServer.Events
{
    public class EmailFileReceivedEventArgs : EventArgs
    {
        public EmailFileReceivedEventArgs(FileInfo emailFile)
        {
            EmailFile = emailFile;
        }

        public FileInfo EmailFile { get; private set; }
    }
}
