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
