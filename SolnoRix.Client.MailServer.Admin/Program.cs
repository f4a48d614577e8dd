using System;
using System.Windows.Forms;

namespace SolnoRix.Client.MailServer.Admin
{
    static class Program
    {
        /// <summary>
        /// Runs the admin application: the sign-in window when needed, then the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MailServerAdminApplicationContext());
        }
    }
}
