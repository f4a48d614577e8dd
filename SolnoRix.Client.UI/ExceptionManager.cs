using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using NLog;

namespace SolnoRix.Client.UI
{
    /// <summary>
    /// Logs an error and shows it to the user through the exception display program, which sits
    /// beside this assembly.
    /// </summary>
    public static class ExceptionManager
    {
        private const string ExceptionDisplayProgram = "SolnoRix.Client.ExceptionDisplay.exe";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void DisplayException(string message, Exception exception)
        {
            Logger.Error(exception, message);
            Display(message, exception);
        }

        public static void DisplayCriticalException(string message, Exception exception)
        {
            Logger.Fatal(exception, message);
            Display(message, exception);
        }

        /// <summary>
        /// The display program turns the literal sequences \r\n, \t and \" back into line breaks,
        /// tabs and quotes, so the text is passed to it in that form.
        /// </summary>
        internal static string GetArguments(string message, Exception exception)
        {
            var text = string.IsNullOrEmpty(message) ? exception?.Message : $"{message}\r\n\r\n{exception?.Message}";
            text = (text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\\r\\n").Replace("\t", "\\t").Replace("\"", "\\\\\\\"");
            return $"\"{text}\"";
        }

        private static void Display(string message, Exception exception)
        {
            try
            {
                var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
                Process.Start(new ProcessStartInfo(Path.Combine(folder, ExceptionDisplayProgram), GetArguments(message, exception))
                {
                    UseShellExecute = false
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Could not start the exception display program");
            }
        }
    }
}
