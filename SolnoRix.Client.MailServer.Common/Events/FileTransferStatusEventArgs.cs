/*
 * Carries one file transfer progress report: who, which file, its size and the current byte
 * position. All four values are set once in the constructor.
 */
using System;

namespace SolnoRix.Client.MailServer.Events
{
    public class FileTransferStatusEventArgs : EventArgs
    {
        public FileTransferStatusEventArgs(string userName, string fileName, long fileSize, long currentBytePosition)
        {
            Username = userName;
            FileName = fileName;
            CurrentBytePosition = currentBytePosition;
            FileSize = fileSize;
        }


        public string Username { get; private set; }
        public string FileName { get; private set; }
        public long FileSize { get; private set; }
        public long CurrentBytePosition { get; private set; }
    }
}
