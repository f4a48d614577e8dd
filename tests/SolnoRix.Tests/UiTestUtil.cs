using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SolnoRix.Tests
{
    internal static class UiTestUtil
    {
        /// <summary>
        /// Runs the action on its own STA thread, as a program's Main would, and returns the thread.
        /// </summary>
        public static Thread RunUi(Action action)
        {
            var thread = new Thread(() => action()) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Creates the form on its own UI thread and returns it once it is shown (after Load).
        /// </summary>
        public static T ShowForm<T>(Func<T> create) where T : Form
        {
            T form = null;
            var shown = new ManualResetEventSlim();
            RunUi(() =>
            {
                form = create();
                form.Shown += (sender, e) => shown.Set();
                Application.Run(form);
            });
            Assert.True(shown.Wait(20000), typeof(T).Name + " was not shown");
            return form;
        }

        /// <summary>
        /// Waits for an open form of type T and returns it.
        /// </summary>
        public static T WaitForForm<T>(int timeoutMilliseconds = 20000) where T : Form
        {
            var until = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            while (DateTime.Now < until)
            {
                var form = Application.OpenForms.Cast<Form>().ToArray().OfType<T>().FirstOrDefault(f => f.IsHandleCreated && f.Visible);
                if (form != null)
                {
                    return form;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("No " + typeof(T).Name + " opened");
        }

        /// <summary>
        /// Raises the button's Click as a user's click does, whether or not its window has focus.
        /// </summary>
        public static void Click(Button button)
        {
            typeof(Button).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
        }

        public static TResult OnForm<TResult>(Control form, Func<TResult> func)
        {
            return (TResult)form.Invoke(func);
        }

        public static void OnForm(Control form, Action action)
        {
            form.Invoke(action);
        }
    }
}
