/*
 * Shows the mail server's inbound email queue and lets the user mark the selected email as high
 * priority, normal priority or unwanted. RefreshEmailList clears the list, shows a wait cursor and
 * asks the control proxy for the listing. The client's listing-starting event sets a busy flag.
 * Its listing-complete event clears that flag and passes the emails to AddEmailsToList, which
 * moves onto the UI thread if needed, adds one row per email and restores the cursor. Each row's
 * Tag holds its DTO, so the toolbar handlers can send the same object back to the proxy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NLog;
using SolnoRix.Client.MailServer.Admin.MailServerControl;
using SolnoRix.Client.UI;
using SolnoRix.EmailTransfer.Interface.DTO;
using SolnoRix.Utility;
using SolnoRix.Client.MailServer.Events;

namespace SolnoRix.Client.MailServer.Admin
{
    public partial class InboundQueueForm : Form
    {
        /// <summary>
        /// True from the client's listing-starting event until its listing-complete event;
        /// RefreshEmailList checks it so a second request is not sent while one is pending.
        /// </summary>
        private bool _gettingEmailListing;
        private readonly MailServerControlClient _mailServerControlClient;
        /// <summary>
        /// Guards the writes to _gettingEmailListing made by the client's event handlers.
        /// </summary>
        private readonly object _syncLock = new object();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public InboundQueueForm(MailServerControlClient mailServerControlClient)
        {
            try
            {
                InitializeComponent();
                // The client is handed in from outside and keeps these subscriptions, so they are
                // removed when this form closes; otherwise the client would keep calling a closed
                // form.
                FormClosed += InboundQueueFormFormClosed;
                _mailServerControlClient = mailServerControlClient;
                _mailServerControlClient.InboundEmailListingStarting += MailServerControlClientInboundEmailListingStarting;
                _mailServerControlClient.InboundEmailListingComplete += MailServerControlClientInboundEmailListingComplete;
            }
            catch (Exception ex)
            {
                // Construction errors are shown to the user in a dialog instead of being thrown to
                // the caller.
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }

        /// <summary>
        /// Handles the FormClosed event of the InboundQueueForm control.
        /// Tidies up events registered for the running form.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void InboundQueueFormFormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                _mailServerControlClient.InboundEmailListingStarting -= MailServerControlClientInboundEmailListingStarting;
                _mailServerControlClient.InboundEmailListingComplete -= MailServerControlClientInboundEmailListingComplete;
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }

        /// <summary>
        /// Handles the InboundEmailListingStarting event of the MailServerControlClient control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void MailServerControlClientInboundEmailListingStarting(object sender, EventArgs e)
        {
            try
            {
                lock (_syncLock)
                {
                    _gettingEmailListing = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }
        private void MailServerControlClientInboundEmailListingComplete(object sender, InboundEmailListingCompleteEventArgs e)
        {
            try
            {
                lock (_syncLock)
                {
                    // The flag is cleared before the list is filled, so a later refresh is
                    // accepted again even if adding the emails fails.
                    _gettingEmailListing = false;
                }
                // This event may arrive on a non-UI thread; AddEmailsToList does the marshalling.
                AddEmailsToList(e.Emails);
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }

        /// <summary>
        /// Refreshes the email list.
        /// </summary>
        public void RefreshEmailList()
        {
            try
            {
                // Returning here, before the list is cleared, stops two completions from both
                // appending to the list and showing every email twice.
                if (_gettingEmailListing)
                {
                    return;
                }

                UseWaitCursor = true;
                Cursor = Cursors.WaitCursor;
                // The list is cleared when the request is made, so the completion only appends
                // rows. The wait cursor set above is reset in the finally block of
                // AddEmailsToList.
                inboxListView.Items.Clear();
                _mailServerControlClient.MailServerControlProxy.GetInboundEmailListing();
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }

        /// <summary>
        /// Adds the emails to the email list.
        /// </summary>
        /// <param name="emails">The emails.</param>
        private void AddEmailsToList(IList<InboundQueueEmailDTO> emails)
        {
            try
            {
                // When called from a worker thread, the method queues itself on the UI thread with
                // BeginInvoke and returns. The finally below belongs to the second try block, so
                // it does not run on this pass, and the wait cursor stays until the queued call
                // finishes.
                if (InvokeRequired)
                {
                    Action<IList<InboundQueueEmailDTO>> action = AddEmailsToList;
                    BeginInvoke(action, emails);
                    return;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
            try
            {
                // A null listing adds no rows, but the finally still restores the cursor.
                if (emails != null)
                {
                    foreach (InboundQueueEmailDTO email in emails)
                    {
                        AddEmailToList(email);
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
            finally
            {
                // Runs on the UI-thread pass whether the rows were added or an error was shown.
                UseWaitCursor = false;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Adds the email to the email list.
        /// </summary>
        /// <param name="email">The email.</param>
        private void AddEmailToList(InboundQueueEmailDTO email)
        {
            try
            {
                var item = new ListViewItem();
                // Sub-item order must match the column order: icon, Date, From, To, Subject, Size,
                // File. The icon column shows only the row image, so its text is empty.
                item.SubItems[0].Text = string.Empty;
                // The invariant culture keeps the date text the same whatever the user's regional
                // settings are.
                item.SubItems.Add(email.Date.ToString(System.Globalization.CultureInfo.InvariantCulture));
                item.SubItems.Add(email.From);
                item.SubItems.Add(email.To);
                item.SubItems.Add(email.Subject);
                item.SubItems.Add(email.File.FileSize.FormatStringKilobytes());
                item.SubItems.Add(email.File.FileName);
                // The DTO is kept on the row so the priority and delete handlers can send it back
                // to the server.
                item.Tag = email;

                if (email.HighPriority)
                {
                    // EmailActionIcon values are indexes into imageList1, whose images are keyed
                    // at positions 0, 1 and 2.
                    item.ImageIndex = (int)EmailActionIcon.HighPriority;
                }
                else
                {
                    item.ImageIndex = (int)EmailActionIcon.NormalPriority;
                }

                inboxListView.Items.Add(item);
            }
            catch (System.Exception ex)
            {
                // An email that cannot be shown is logged and skipped, so the other emails are
                // still added and no dialog is shown for each one.
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Gets the selected email.
        /// </summary>
        /// <param name="showUserPrompt">if set to <c>true</c> [show user prompt].</param>
        /// <param name="promptTitle">The prompt title.</param>
        /// <returns></returns>
        private ListViewItem GetSelectedEmail(bool showUserPrompt, string promptTitle)
        {
            // MultiSelect is off, so there is at most one selected item. With no selection, the
            // user can be prompted, and null is returned.
            if (inboxListView.SelectedItems.Count > 0)
            {
                return inboxListView.SelectedItems[0];
            }
            if (showUserPrompt)
            {
                MessageBox.Show(this, "Please select an email from the list.", promptTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return null;
        }

        private void HighPriorityButtonClick(object sender, EventArgs e)
        {
            try
            {
                const string HighPriorityIncomingEmailTitle = "High Priority Incoming Email";

                ListViewItem item = GetSelectedEmail(true, HighPriorityIncomingEmailTitle);
                if (item == null) return;

                // The row icon is changed before the server call, so it stays changed even if that
                // call throws and the error dialog is shown.
                item.ImageIndex = (int)EmailActionIcon.HighPriority;
                var email = (InboundQueueEmailDTO)item.Tag;
                _mailServerControlClient.MailServerControlProxy.IncomingEmailIsHighPriority(email);
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }

        private void NormalPriorityClick(object sender, EventArgs e)
        {
            try
            {
                const string NormalPriorityIncomingEmailTitle = "Normal Priority Incoming Email";

                ListViewItem item = GetSelectedEmail(true, NormalPriorityIncomingEmailTitle);
                if (item == null) return;

                item.ImageIndex = (int)EmailActionIcon.NormalPriority;
                var email = (InboundQueueEmailDTO)item.Tag;
                _mailServerControlClient.MailServerControlProxy.IncomingEmailIsNormalPriority(email);
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }

        private void DeleteButtonClick(object sender, EventArgs e)
        {
            try
            {
                const string DeleteIncomingEmailTitle = "Delete Incoming Email";

                ListViewItem item = GetSelectedEmail(true, DeleteIncomingEmailTitle);
                if (item == null) return;

                // The row is not removed. It shows the delete icon until the next refresh rebuilds
                // the list.
                item.ImageIndex = (int)EmailActionIcon.DeleteEmail;
                var email = (InboundQueueEmailDTO)item.Tag;
                _mailServerControlClient.MailServerControlProxy.IncomingEmailIsUnwanted(email);
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Closing raises FormClosed, which runs InboundQueueFormFormClosed and detaches
                // the client event handlers.
                Close();
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }
    }
}
