/*
 * Holds the changeable state of one transfer run: its type, whether it is running or asked to
 * cancel, whether data upload timed out, and a retry count that starts at zero.
 */
using SolnoRix.Client.MailServer.Configuration;

namespace SolnoRix.Client.MailServer.Transfer {
    public class EmailTransferState {
        public TransferType TransferType { get; set; }
        public bool TransferInProgress { get; set; }
        public bool CancelTransfer { get; set; }
        public bool UploadEmailDataTimedOut { get; set; }
        public int RetryCount { get; set;}

        public EmailTransferState() {
            RetryCount = 0;
        }
    }
}
