/*
 * Runs the exception display program and checks which dialog each command-line code opens and what
 * message it shows. ShowAndClose starts the program's entry point on a UI thread and waits for a
 * form of the expected type. It reads the form's message text, clicks OK, and requires the program
 * to end. The last test checks ExceptionManager.GetArguments, which builds the argument text the
 * program is started with.
 */
using System;
using SolnoRix.Client.ExceptionDisplay;
using SolnoRix.Client.UI;
using Xunit;

namespace SolnoRix.Tests
{
    public class ExceptionDisplayTests
    {
        /// <summary>
        /// T picks the dialog to wait for. Invoke passes args as the single string[] parameter of
        /// the entry point, wrapped in an object array. After OK is clicked, the join waits up to
        /// 10 seconds for the program to finish, and the test fails if it does not.
        /// </summary>
        private static string ShowAndClose<T>(params string[] args) where T : DisplayForm
        {
            var main = typeof(DisplayForm).Assembly.EntryPoint;
            var thread = UiTestUtil.RunUi(() => main.Invoke(null, new object[] { args }));
            var form = UiTestUtil.WaitForForm<T>();
            var text = UiTestUtil.OnForm(form, () => form.MessageTextBox.Text);
            UiTestUtil.OnForm(form, () => form.OkButton.PerformClick());
            Assert.True(thread.Join(10000), "OK did not end the program");
            return text;
        }

        [Fact]
        public void EachCodeOpensItsDialog()
        {
            Assert.Contains("timed out", ShowAndClose<TimeOutDisplayForm>("SESSIONTIMEOUT"));
            Assert.Contains("Could not connect", ShowAndClose<CouldNotConnectToServerDisplayForm>("UNABLETOCONNECT"));
            Assert.Contains("lost", ShowAndClose<DisconnectedFromServerDisplayForm>("SERVERDISCONNECTED", "now"));
            Assert.Contains("unexpected exception", ShowAndClose<ExceptionDisplayForm>());
        }

        /// <summary>
        /// The arguments are joined with single spaces, and the escapes \r, \n, \t and \" become
        /// the real characters. So the five arguments give "Disk full:", then CR LF and a tab, then
        /// drive "C" is full.
        /// </summary>
        [Fact]
        public void MessageIsRebuiltWithRealLineBreaksTabsAndQuotes()
        {
            Assert.Equal("Disk full:\r\n\tdrive \"C\" is full", ShowAndClose<ExceptionDisplayForm>("Disk", "full:\\r\\n\\tdrive", "\\\"C\\\"", "is", "full"));
        }

        /// <summary>
        /// GetArguments joins the message and the exception text with an escaped blank line and
        /// wraps the whole in quotes. The tab becomes \t. Each quote is escaped twice, once as \"
        /// for the display program and once for the command line, which puts three backslashes
        /// before it. An empty message leaves only the quoted exception text.
        /// </summary>
        [Fact]
        public void ExceptionManagerPassesTheMessageInTheProgramsForm()
        {
            Assert.Equal("\"Saving failed\\r\\n\\r\\nthe \\\\\\\"disk\\\\\\\"\\tis full\"",
                ExceptionManager.GetArguments("Saving failed", new Exception("the \"disk\"\tis full")));
            Assert.Equal("\"only\"", ExceptionManager.GetArguments("", new Exception("only")));
        }
    }
}
