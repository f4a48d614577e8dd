using System;
using System.Windows.Forms;

namespace SolnoRix.Client.MailServer.Options
{
    static class Program
    {
        /// <summary>
        /// Runs the options window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new OptionsForm());
        }
    }
}
