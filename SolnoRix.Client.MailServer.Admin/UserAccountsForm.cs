/*
 * Shows the mail server's user accounts in a details list. ListUsers is called synchronously when
 * the form loads and whenever Refresh is pressed. Each call clears the list and adds one row per
 * user. A failure goes to ExceptionManager and leaves only the rows added before it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SolnoRix.Client.MailServer.Admin.MailServerControl;
using SolnoRix.Client.UI;

namespace SolnoRix.Client.MailServer.Admin
{
    /// <summary>
    /// Lists the mail server's user accounts with their inbox, outbox and sent item counts.
    /// </summary>
    public class UserAccountsForm : Form
    {
        private readonly MailServerControlClient _mailServerControlClient;
        internal readonly ListView UsersListView = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };

        public UserAccountsForm(MailServerControlClient mailServerControlClient)
        {
            _mailServerControlClient = mailServerControlClient;
            Text = "User Accounts";
            ClientSize = new Size(640, 300);
            foreach (var column in new[] { "User Name", "Email Address", "Admin", "Inbox", "Outbox", "Sent Items" })
            {
                // Captions longer than 10 characters get 180 pixels, others 80. For example,
                // "Email Address" (13) gets 180, while "Sent Items" (exactly 10) and "Inbox" get
                // 80.
                UsersListView.Columns.Add(column, column.Length > 10 ? 180 : 80);
            }
            // Right-to-left flow puts Close at the right edge with Refresh to its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var closeButton = new Button { Text = "Close" };
            var refreshButton = new Button { Text = "Refresh" };
            closeButton.Click += (sender, e) => Close();
            refreshButton.Click += (sender, e) => RefreshUserList();
            buttons.Controls.AddRange(new Control[] { closeButton, refreshButton });
            Controls.Add(UsersListView);
            Controls.Add(buttons);
            // Load runs once, before the form is first shown, so the list is filled on opening.
            Load += (sender, e) => RefreshUserList();
        }

        public void RefreshUserList()
        {
            try
            {
                UsersListView.Items.Clear();
                foreach (var user in _mailServerControlClient.MailServerControlProxy.ListUsers())
                {
                    // The admin flag shows as Yes or No, and the three counts as plain numbers.
                    UsersListView.Items.Add(new ListViewItem(new[]
                    {
                        user.UserName, user.EmailAddress, user.IsClientAdmin ? "Yes" : "No",
                        user.InboxCount.ToString(), user.OutboxCount.ToString(), user.SentItemCount.ToString()
                    }));
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayException(string.Empty, ex);
            }
        }
    }
}
