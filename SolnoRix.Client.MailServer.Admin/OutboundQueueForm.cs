/*
 * Shows the outbound mail queue in a single-select details list. A refresh clears the list and
 * fills it from two proxy calls, queued mail first and held mail after. Each row stores its DTO in
 * Tag. Every action button goes through Act. Act reads the selected row's DTO, runs the action and
 * refreshes only when the action returns true, so a declined confirmation or a cancelled prompt
 * leaves the list untouched. Proxy calls run synchronously on the UI thread, and their exceptions
 * go to ExceptionManager. Nothing here loads the list when the form opens; it stays empty until
 * RefreshOutboundEmailList runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SolnoRix.Client.MailServer.Admin.MailServerControl;
using SolnoRix.Client.UI;
using SolnoRix.EmailTransfer.Interface.DTO;
using SolnoRix.Utility;

namespace SolnoRix.Client.MailServer.Admin
{
    /// <summary>
    /// Lists the outbound mail queued for the next transfer and held back from it; the selected
    /// mail can be held, released, deleted (its sender is told), stripped of its attachments or
    /// forwarded to another address.
    /// </summary>
    public class OutboundQueueForm : Form
    {
        private readonly MailServerControlClient _mailServerControlClient;
        /// <summary>
        /// MultiSelect is off, so SelectedItems[0] is the only possible selection.
        /// </summary>
        internal readonly ListView EmailListView = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, Dock = DockStyle.Fill };

        public OutboundQueueForm(MailServerControlClient mailServerControlClient)
        {
            _mailServerControlClient = mailServerControlClient;
            Text = "Outbound Email Queue";
            ClientSize = new Size(760, 340);
            foreach (var column in new[] { "Status", "Date", "From", "To", "Subject", "Size", "File" })
            {
                EmailListView.Columns.Add(column, 100);
            }
            // Right-to-left flow puts the first button added, Close, at the right edge and
            // Refresh, added last, at the far left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            // Each action returns true only when work was done. The && short-circuits, so
            // answering No in Confirm skips the server call and the refresh. Strip counts as done
            // only when the proxy returns a non-null result. Delete, Release and Hold return
            // nothing, so Run turns them into true.
            buttons.Controls.AddRange(new Control[]
            {
                NewButton("Close", Close),
                NewButton("Forward...", () => Act(email => ForwardEmail(email))),
                NewButton("Strip Attachments", () => Act(email => Confirm("Remove the attachments from this email?") && _mailServerControlClient.MailServerControlProxy.StripAttachmentsFromOutboundEmail(email) != null)),
                NewButton("Delete", () => Act(email => Confirm("Delete this email? Its sender will be told.") && Run(() => _mailServerControlClient.MailServerControlProxy.DeleteOutboundEmail(email)))),
                NewButton("Release", () => Act(email => Run(() => _mailServerControlClient.MailServerControlProxy.ReleaseOutboundEmail(email)))),
                NewButton("Hold", () => Act(email => Run(() => _mailServerControlClient.MailServerControlProxy.HoldOutboundEmail(email)))),
                NewButton("Refresh", RefreshOutboundEmailList)
            });
            // Added before the button panel so that docking lays out the panel first and the list
            // fills the remaining space.
            Controls.Add(EmailListView);
            Controls.Add(buttons);
        }

        public void RefreshOutboundEmailList()
        {
            try
            {
                // If either call below throws, the list keeps only the rows added before the
                // failure.
                EmailListView.Items.Clear();
                var proxy = _mailServerControlClient.MailServerControlProxy;
                foreach (var email in proxy.GetOutboundEmails())
                {
                    AddEmailToList(email, "Queued");
                }
                foreach (var email in proxy.GetOutboundEmailsOnHold())
                {
                    AddEmailToList(email, "On Hold");
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void AddEmailToList(OutboundQueueEmailDto email, string status)
        {
            // Date.ToString uses the current culture's format. Tag keeps the DTO so Act can send
            // it back to the server unchanged.
            var item = new ListViewItem(new[]
            {
                status, email.Date.ToString(), email.From, email.To, email.Subject, email.File.FileSize.FormatStringKilobytes(), email.File.FileName
            }) { Tag = email };
            EmailListView.Items.Add(item);
        }

        private static Button NewButton(string text, Action action)
        {
            // AutoSize widens each button to fit its caption.
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => action();
            return button;
        }

        /// <summary>
        /// Turns a call with no result into true so it can sit in an &amp;&amp; chain. An exception
        /// from the call passes through to Act's catch.
        /// </summary>
        private static bool Run(Action action)
        {
            action();
            return true;
        }

        /// <summary>
        /// Applies the action to the selected mail and refreshes the list when it was done.
        /// </summary>
        private void Act(Func<OutboundQueueEmailDto, bool> action)
        {
            try
            {
                // With nothing selected, the action is not run and the user is only told to pick
                // an email.
                if (EmailListView.SelectedItems.Count == 0)
                {
                    MessageBox.Show(this, "Please select an email from the list.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // The cast holds because every row is created by AddEmailToList with its DTO in
                // Tag.
                if (action((OutboundQueueEmailDto)EmailListView.SelectedItems[0].Tag))
                {
                    RefreshOutboundEmailList();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private bool Confirm(string question)
        {
            // Closing the box without answering counts the same as No.
            return MessageBox.Show(this, question, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// Returns false, so no refresh follows, when the prompt is cancelled or the address is
        /// blank or whitespace only. Otherwise the address is trimmed before sending; for example,
        /// "  user@host  " is sent as "user@host". The using disposes the prompt, since a form
        /// shown with ShowDialog is not disposed when it closes.
        /// </summary>
        private bool ForwardEmail(OutboundQueueEmailDto email)
        {
            using (var prompt = new Form { Text = "Forward Email", ClientSize = new Size(360, 80), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                var address = new TextBox { Location = new Point(12, 12), Width = 336 };
                var ok = new Button { Text = "Forward", Location = new Point(192, 45), DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", Location = new Point(273, 45), DialogResult = DialogResult.Cancel };
                prompt.Controls.AddRange(new Control[] { address, ok, cancel });
                // Enter presses Forward and Esc presses Cancel.
                prompt.AcceptButton = ok;
                prompt.CancelButton = cancel;
                if (prompt.ShowDialog(this) != DialogResult.OK || address.Text.Trim().Length == 0)
                {
                    return false;
                }
                _mailServerControlClient.MailServerControlProxy.ForwardOutboundEmail(email, address.Text.Trim());
                return true;
            }
        }
    }
}
