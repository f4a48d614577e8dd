/*
 * Shows a Windows Forms error window chosen from the command-line text. Arguments are joined and
 * unescaped into one message, and a known leading keyword picks a dedicated form; otherwise the
 * message itself is displayed.
 */
using System;
using System.Windows.Forms;
using System.Linq;

namespace SolnoRix.Client.ExceptionDisplay
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var exceptionMessage = "An unexpected exception occurred in the application.\r\n\r\nThe application should be shut down.";

            if (args.Length > 0)
            {
                // Arguments arrive split at spaces, so they are rejoined with single spaces.
                exceptionMessage = String.Join(" ", args);
                // Literal backslash sequences in the arguments become real line breaks, tabs and
                // quotes.
                exceptionMessage = exceptionMessage.Replace("\\r\\n", "\r\n");
                exceptionMessage = exceptionMessage.Replace("\\t", "\t");
                exceptionMessage = exceptionMessage.Replace("\\\"", "\"");
            }

            // Only the start is compared, so "SESSIONTIMEOUT at login" opens the timeout form, and
            // the rest of the text is not passed on.
            if (exceptionMessage.StartsWith("SESSIONTIMEOUT"))
            {
                Application.Run(new TimeOutDisplayForm());
            }
            else if (exceptionMessage.StartsWith("UNABLETOCONNECT"))
            {
                Application.Run(new CouldNotConnectToServerDisplayForm());
            }
            else if (exceptionMessage.StartsWith("SERVERDISCONNECTED"))
            {
                Application.Run(new DisconnectedFromServerDisplayForm());
            }
            else
            {
                // Any other text, including the default message when no arguments were given, is
                // shown in full.
                Application.Run(new ExceptionDisplayForm(exceptionMessage));
            }
        }
    }
}
