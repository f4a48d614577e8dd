/*
 * Serves one WCF session of the mail server control contract. It relays events from the shared
 * email transfer client to the session's callback channel, and it answers requests to start or
 * stop transfers, list users with their mailbox counts, and inspect or act on queued outbound
 * email. The constructor subscribes to the channel's Closed and Faulted events and to twelve
 * transfer client events. The Closed handler removes those twelve subscriptions, while a fault
 * only sets a flag that makes each relay return early. Every operation logs any exception and
 * hands it to RaiseGenericFaultException, and each relay handler logs and swallows its own.
 */
using System;
using System.Text;
using System.ServiceModel;
using System.Collections.Generic;
using NLog;

using SolnoRix.Utility;
using SolnoRix.Email;
using SolnoRix.Wcf;
using SolnoRix.Client.MailServer.Events;
using SolnoRix.Client.MailServer.Transfer;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.EmailTransfer.Interface.DTO;

namespace SolnoRix.Client.MailServer.MailServerControl {
    /// <summary>
    /// One instance lives for each client session, and WCF dispatches its operations one at a time.
    /// The transfer client's events reach the handlers on whichever thread raises them, outside
    /// that dispatch.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Single)]
    public class MailServerControlService : IMailServerControl {
        /// <summary>
        /// Callback channel for this session. It is set to null once the channel closes, and
        /// IsClientCallbackProxyValid then treats it as unusable.
        /// </summary>
        private IMailServerControlCallback _clientCallbackProxy;
        private readonly IEmailTransferClient _emailTransferClient;
        /// <summary>
        /// Set by the channel's Faulted and Closed events; either flag stops every relay handler
        /// from calling back.
        /// </summary>
        private bool _isWcfChannelFaulted;
        private bool _isWcfChannelClosed;

        /// <summary>
        /// Must run inside a WCF operation, because it reads OperationContext.Current for both the
        /// callback channel and the incoming channel. The null check comes first, so a missing
        /// transfer client fails before any subscription is made.
        /// </summary>
        public MailServerControlService(IEmailTransferClient emailTransferClient) {
            if(emailTransferClient == null) {
                throw new ArgumentNullException("emailTransferClient");
            }
            
            _clientCallbackProxy = OperationContext.Current.GetCallbackChannel<IMailServerControlCallback>();
            var contextChannel = _clientCallbackProxy as IContextChannel;
            if(contextChannel != null) {
                // When the proxy exposes IContextChannel, each callback to the client may take up
                // to five minutes before it times out; otherwise the timeout is left as it is.
                contextChannel.OperationTimeout = new TimeSpan(0, 5, 0);
            }

            // These events let the session stop relaying once its client goes away; Closed also
            // detaches the transfer client handlers below.
            OperationContext.Current.Channel.Closed += WcfChannelClosed;
            OperationContext.Current.Channel.Faulted += WcfChannelFaulted;

            _emailTransferClient = emailTransferClient;
            // The transfer client is shared by every session the provider creates, so each
            // subscription keeps this instance referenced from it until WcfChannelClosed removes
            // the same twelve handlers.
            _emailTransferClient.TransferStarting += EmailTransferClientTransferStarting;
            _emailTransferClient.TransferComplete += EmailTransferClientTransferComplete;
            _emailTransferClient.TransferError += EmailTransferClientTransferError;
            _emailTransferClient.TransferStatus += EmailTransferClientTransferStatus;
            _emailTransferClient.FileDownloadComplete += EmailTransferClientFileDownloadComplete;
            _emailTransferClient.FileDownloadProgress += EmailTransferClientFileDownloadProgress;
            _emailTransferClient.FileDownloadStarting += EmailTransferClientFileDownloadStarting;
            _emailTransferClient.FileUploadComplete += EmailTransferClientFileUploadComplete;
            _emailTransferClient.FileUploadProgress += EmailTransferClientFileUploadProgress;
            _emailTransferClient.FileUploadStarting += EmailTransferClientFileUploadStarting;
            _emailTransferClient.InboundEmailListingStarting += EmailTransferClientInboundEmailListingStarting;
            _emailTransferClient.InboundEmailListingComplete += EmailTransferClientInboundEmailListingComplete;
        }

        /// <summary>
        /// A fault only raises the flag. The twelve transfer subscriptions stay attached, and each
        /// handler returns early through IsClientCallbackProxyValid.
        /// </summary>
        private void WcfChannelFaulted(object sender, EventArgs e) {
            try {
                _isWcfChannelFaulted = true;
                Logger.Warn("Mail Server Control Wcf Channel Faulted");
            } catch(Exception ex) {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Clears the proxy and removes exactly the handlers added in the constructor, so a closed
        /// session no longer receives transfer events or stays referenced through them. Any
        /// exception here is logged rather than thrown back into the channel's close.
        /// </summary>
        private void WcfChannelClosed(object sender, EventArgs e) {
            try {
                _isWcfChannelClosed = true;
                _clientCallbackProxy = null;
                _emailTransferClient.TransferStarting -= EmailTransferClientTransferStarting;
                _emailTransferClient.TransferComplete -= EmailTransferClientTransferComplete;
                _emailTransferClient.TransferError    -= EmailTransferClientTransferError;
                _emailTransferClient.TransferStatus   -= EmailTransferClientTransferStatus;
                _emailTransferClient.FileDownloadComplete -= EmailTransferClientFileDownloadComplete;
                _emailTransferClient.FileDownloadProgress -= EmailTransferClientFileDownloadProgress;
                _emailTransferClient.FileDownloadStarting -= EmailTransferClientFileDownloadStarting;
                _emailTransferClient.FileUploadComplete -= EmailTransferClientFileUploadComplete;
                _emailTransferClient.FileUploadProgress -= EmailTransferClientFileUploadProgress;
                _emailTransferClient.FileUploadStarting -= EmailTransferClientFileUploadStarting;
                _emailTransferClient.InboundEmailListingStarting -= EmailTransferClientInboundEmailListingStarting;
                _emailTransferClient.InboundEmailListingComplete -= EmailTransferClientInboundEmailListingComplete;
            } catch(Exception ex) {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Relay handlers like this one forward a transfer client event to the session's callback
        /// only while the channel is usable. An exception from the callback, such as a timeout, is
        /// logged and swallowed, so it never reaches the code that raised the event.
        /// </summary>
        private void EmailTransferClientFileUploadStarting(object source, FileTransferStatusEventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.FileUploadStarting(e.Username, e.FileName, e.FileSize);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Progress also carries CurrentBytePosition next to the file size, for example 4000 of
        /// 10000 bytes, so the client can tell how far the upload has got.
        /// </summary>
        private void EmailTransferClientFileUploadProgress(object source, FileTransferStatusEventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.FileUploadProgress(e.Username, e.FileName, e.FileSize, e.CurrentBytePosition);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        private void EmailTransferClientFileUploadComplete(object source, FileTransferStatusEventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.FileUploadComplete(e.Username, e.FileName, e.FileSize);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        private void EmailTransferClientFileDownloadStarting(object source, FileTransferStatusEventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.FileDownloadStarting(e.Username, e.FileName, e.FileSize);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        private void EmailTransferClientFileDownloadProgress(object source, FileTransferStatusEventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.FileDownloadProgress(e.Username, e.FileName, e.FileSize, e.CurrentBytePosition);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        private void EmailTransferClientFileDownloadComplete(object source, FileTransferStatusEventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.FileDownloadComplete(e.Username, e.FileName, e.FileSize);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// TransferStatus and TransferError pass only the event's StatusMessage text to the client.
        /// </summary>
        private void EmailTransferClientTransferStatus(object source, TransferStatusEventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.TransferStatus(e.StatusMessage);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        private void EmailTransferClientTransferError(object source, TransferStatusEventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.TransferError(e.StatusMessage);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        private void EmailTransferClientTransferComplete(object sender, EventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.TransferComplete();
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        private void EmailTransferClientTransferStarting(object sender, EventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.TransferStarting();
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        private void EmailTransferClientInboundEmailListingStarting(object sender, EventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.InboundEmailListingStarting();
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Hands the event's Emails collection to the client unchanged.
        /// </summary>
        private void EmailTransferClientInboundEmailListingComplete(object sender, InboundEmailListingCompleteEventArgs e) {
            try {
                if (!IsClientCallbackProxyValid) {
                    return;
                }

                _clientCallbackProxy.InboundEmailListingComplete(e.Emails);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// True only when the channel has neither faulted nor closed and a proxy is still held;
        /// every relay handler checks it before calling back.
        /// </summary>
        private bool IsClientCallbackProxyValid {
            get {
                if(_isWcfChannelFaulted) {
                    return false;
                }

                if(_isWcfChannelClosed) {
                    return false;
                }

                if(_clientCallbackProxy == null) {
                    return false;
                }

                return true;
            }
        }

        #region Wcf Service Operation Responders

        /// <summary>
        /// Login, KeepAlive and Close do nothing, so each call completes as soon as it is
        /// dispatched.
        /// </summary>
        public void Login() {
        }

        public void KeepAlive() {
        }

        public void Close() {
        }

        /// <summary>
        /// Starts a send-and-receive run on the shared transfer client. Any events it raises reach
        /// the client through the relay handlers above.
        /// </summary>
        public void StartTransfer() {
            try {
                _emailTransferClient.StartTransfer(TransferType.SendAndReceiveEmails);
            } catch(Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
            }
        }

        public void StopTransfer() {
            try {
                _emailTransferClient.StopTransfer();
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
            }
        }

        /// <summary>
        /// The false returned after RaiseGenericFaultException is reached only if that call
        /// returns. The same holds for the null returns in the list operations below.
        /// </summary>
        public bool IsTransferInProgress() {
            try {
                return _emailTransferClient.IsTransferInProgress;
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
                return false;
            }
        }

        /// <summary>
        /// Builds one DTO per account in the user database, copying credentials and prepaid
        /// balance. It then opens a MailStore on the mail store directory for that address to read
        /// the inbox, outbox and sent item counts. An empty database yields an empty list, and a
        /// failure on any account aborts the whole listing.
        /// </summary>
        public IList<EmailUserDTO> ListUsers() {
            try {
                IList<EmailUserDTO> userList = new List<EmailUserDTO>();
                // Resolved once, outside the loop, and reused for every user's MailStore.
                var mailStoreFolder = new MailServerDataFolder().MailStoreDirectory;

                foreach (var user in ServerController.GetUserDatabase().ListUserAccounts()) {
                    var item = new EmailUserDTO {
                        EmailAddress = user.EmailAddress,
                        UserName = user.Username,
                        Password = user.Password,
                        IsClientAdmin = user.IsClientAdmin,
                        PrePayAccountBalance = user.Balance
                    };

                    var userMailstore = new MailStore(user.EmailAddress, mailStoreFolder);
                    item.InboxCount = userMailstore.InboxEmailCount;
                    item.OutboxCount = userMailstore.OutboxEmailCount;
                    item.SentItemCount = userMailstore.SentItemsEmailCount;

                    userList.Add(item);
                }
                return userList;
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
                return null;
            }
        }

        /// <summary>
        /// Uses the same StartTransfer entry point as a full transfer, but with the listing
        /// transfer type. Nothing is returned here; listings reach the client through the
        /// InboundEmailListingComplete relay.
        /// </summary>
        public void GetInboundEmailListing() {
            try {
                _emailTransferClient.StartTransfer(Transfer.TransferType.GetInboundEmailListing);
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
            }
        }

        /// <summary>
        /// This and the next two operations pass the client's InboundQueueEmailDTO straight to the
        /// transfer client; they only log and fault on failure.
        /// </summary>
        public void IncomingEmailIsHighPriority(InboundQueueEmailDTO email) {
            try {
                _emailTransferClient.IncomingEmailIsHighPriority(email);
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
            }
        }

        public void IncomingEmailIsNormalPriority(InboundQueueEmailDTO email) {
            try {
                _emailTransferClient.IncomingEmailIsNormalPriority(email);
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
            }
        }

        public void IncomingEmailIsUnwanted(InboundQueueEmailDTO email) {
            try {
                _emailTransferClient.IncomingEmailIsUnwanted(email);
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
            }
        }

        /// <summary>
        /// PrepareOutboundZipFiles runs first, so the queue is read only after the transfer
        /// client's preparation step. Each queued file is then parsed and described by its creation
        /// time, name and size, with XSender, From, To and Subject taken from the parsed email. One
        /// unreadable file fails the whole call.
        /// </summary>
        public IList<OutboundQueueEmailDto> GetOutboundEmails() {
            try {
                IList<OutboundQueueEmailDto> outboundQueueEmailDtoList = new List<OutboundQueueEmailDto>();

                _emailTransferClient.PrepareOutboundZipFiles();

                var emailTransferQueue = new EmailTransferQueue();
                foreach (var emailFile in emailTransferQueue.OutboundEmails) {
                    var email = EmailParser.ParseZippedEmailFile(emailFile);

                    var pendingEmail = new OutboundQueueEmailDto {
                        Action = OutboundQueueEmailAction.Transer,
                        Date = emailFile.CreationTime,
                        File = new EmailFileDTO {
                            UserEmailAddress = email.XSender,
                            FileName = emailFile.Name,
                            FileSize = emailFile.Length
                        },
                        From = email.From,
                        Subject = email.Subject,
                        To = email.To
                    };
                    outboundQueueEmailDtoList.Add(pendingEmail);
                }
                return outboundQueueEmailDtoList;
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
                return null;
            }
        }

        /// <summary>
        /// Lists held files the same way as GetOutboundEmails but without the preparation step, and
        /// marks each with the Hold action instead of Transer.
        /// </summary>
        public IList<OutboundQueueEmailDto> GetOutboundEmailsOnHold() {
            try {
                IList<OutboundQueueEmailDto> outboundQueueEmailDtoList = new List<OutboundQueueEmailDto>();

                var emailTransferQueue = new EmailTransferQueue();
                foreach (var emailFile in emailTransferQueue.OutboundEmailsOnHold) {
                    var email = EmailParser.ParseZippedEmailFile(emailFile);

                    var pendingEmail = new OutboundQueueEmailDto {
                        Action = OutboundQueueEmailAction.Hold,
                        Date = emailFile.CreationTime,
                        File = new EmailFileDTO {
                            UserEmailAddress = email.XSender,
                            FileName = emailFile.Name,
                            FileSize = emailFile.Length
                        },
                        From = email.From,
                        Subject = email.Subject,
                        To = email.To
                    };
                    outboundQueueEmailDtoList.Add(pendingEmail);
                }
                return outboundQueueEmailDtoList;
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
                return null;
            }
        }

        /// <summary>
        /// Hold and release identify the queued email only by File.FileName; the other DTO fields
        /// are ignored.
        /// </summary>
        public void HoldOutboundEmail(OutboundQueueEmailDto email) {
            try {
                var emailTransferQueue = new EmailTransferQueue();
                emailTransferQueue.HoldOutboundEmail(email.File.FileName);
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
            }
        }

        public void ReleaseOutboundEmail(OutboundQueueEmailDto email) {
            try {
                var emailTransferQueue = new EmailTransferQueue();
                emailTransferQueue.ReleaseOutboundEmail(email.File.FileName);
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
            }
        }

        /// <summary>
        /// The status message is built before anything is deleted. A null UserEmailAddress
        /// therefore throws in ToLower, and the file stays queued. After deletion the client
        /// receives the same text through TransferStatus.
        /// </summary>
        public void DeleteOutboundEmail(OutboundQueueEmailDto email) {
            try {
                var message = string.Format("Deleting email for user: {0} size: {1}", email.File.UserEmailAddress.ToLower(), StringUtility.FormatStringKilobytes(email.File.FileSize));
                Logger.Debug(message);
                
                var emailTransferQueue = new EmailTransferQueue();
                emailTransferQueue.DeleteOutboundEmail(email.File.FileName);

                // The sender's notice goes first, so a failed callback cannot skip it.
                SendNoticeOfDeletedOutboundEmail(email);
                _clientCallbackProxy.TransferStatus(message);
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
            }
        }

        /// <summary>
        /// Replaces the DTO's file descriptor with the one returned for the stripped file and
        /// returns the same DTO. The client thus gets the new file details alongside the original
        /// To, From and Subject.
        /// </summary>
        public OutboundQueueEmailDto StripAttachmentsFromOutboundEmail(OutboundQueueEmailDto email) {
            try {
                Logger.Info(string.Format("Stripping attachments from email - To: {0} From: {1} Subject: {2}", email.To, email.From, email.Subject));

                var emailTransferQueue = new EmailTransferQueue();
                var strippedFile = emailTransferQueue.StripAttachmentsFromOutboundEmail(email.File);
                email.File = strippedFile;

                return email;
            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
                return null;
            }
        }

        /// <summary>
        /// Passes the queued file descriptor and the recipient to the queue's forwarding. Nothing
        /// is returned, so the client learns of a failure only through the fault.
        /// </summary>
        public void ForwardOutboundEmail(OutboundQueueEmailDto email, string recipient) {
            try {
                Logger.Info(string.Format("Forwarding to 3rd Party: {0}", recipient));
                Logger.Info(string.Format("Original Email: To: {0} From: {1} Subject: {2}", email.To, email.From, email.Subject));

                var emailTransferQueue = new EmailTransferQueue();
                emailTransferQueue.ForwardOutboundEmail(email.File, recipient);

            } catch (Exception ex) {
                Logger.Error(ex);
                ex.RaiseGenericFaultException();
            }
        }
        #endregion

        /// <summary>
        /// Builds a plain notice from the postmaster address to the deleted email's sender, listing
        /// that email's From, To, Subject and Date. The notice is written straight into the
        /// sender's local MailStore as inbound mail, so it never passes through the outbound queue.
        /// It runs after the queue deletion, so a failure here faults the call with the email
        /// already gone.
        /// </summary>
        private static void SendNoticeOfDeletedOutboundEmail(OutboundQueueEmailDto deletedEmail) {
            Logger.Info(string.Format("Sending deleted email notice to user: {0}", deletedEmail.File.UserEmailAddress));

            // create a notification email to the sender of the deleted email
            var noticeEmail = new Email.Email {
                XSender = MailServerConfiguration.PostmasterEmailAddress,

                From = MailServerConfiguration.PostmasterEmailAddress,
                To = deletedEmail.File.UserEmailAddress,
                Subject = string.Format("Notice: Your email (sent {0}) was deleted from the outbound message queue", deletedEmail.Date)
            };

            // XReceivers gets the same address as the To header.
            noticeEmail.XReceivers.Add(deletedEmail.File.UserEmailAddress);

            var emailBody = new StringBuilder();
            emailBody.AppendLine("Your email was deleted from the outbound message queue.");
            emailBody.AppendLine();
            emailBody.AppendLine();
            emailBody.AppendLine("The email will not be delivered.");
            emailBody.AppendLine();
            emailBody.AppendLine();
            emailBody.AppendLine("Details of the deleted email follow:");
            emailBody.AppendLine();
            emailBody.AppendLine();
            emailBody.Append(string.Format("From: {0}", deletedEmail.From));
            emailBody.AppendLine();
            emailBody.Append(string.Format("To: {0}", deletedEmail.To));
            emailBody.AppendLine();
            emailBody.Append(string.Format("Subject: {0}", deletedEmail.Subject));
            emailBody.AppendLine();
            emailBody.Append(string.Format("Date: {0}", deletedEmail.Date));
            emailBody.AppendLine();
            emailBody.AppendLine();
            emailBody.AppendLine();
            emailBody.AppendLine("Please contact your local email administrator if you require further information.");

            noticeEmail.Body = emailBody.ToString();
            
            
            var mailstoreFolder = new MailServerDataFolder().MailStoreDirectory;
            IMailStore mailStore = new MailStore(deletedEmail.File.UserEmailAddress, mailstoreFolder);
            mailStore.StoreInboundEmail(noticeEmail.GetEmailStream());
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
