using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

// Windows Forms under Mono wants its dialogs one at a time
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Calrafen.BuildLab.Tests
{
    /// <summary>
    /// Drives the dialogs the code under test opens: once a form of type T is shown, the action
    /// runs on the UI thread. Should the action throw, the form is closed so that the dialog
    /// returns, and disposing the result, once it has, throws the error.
    /// </summary>
    internal static class Ui
    {
        sealed class Watch : IDisposable
        {
            public Timer Timer = new Timer();
            public Exception Error;

            public void Dispose()
            {
                Timer.Dispose();
                if (Error != null)
                    ExceptionDispatchInfo.Capture(Error).Throw();
            }
        }

        public static IDisposable WhenShown<T>(Action<T> action, string typeName = null) where T : Form
        {
            Watch watch = new Watch();
            watch.Timer.Interval = 50;
            watch.Timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is T && form.Visible && (typeName == null || form.GetType().Name == typeName))
                    {
                        watch.Timer.Stop();
                        try
                        {
                            action((T)form);
                        }
                        catch (Exception e)
                        {
                            watch.Error = e;
                            form.Close();
                        }
                        return;
                    }
                }
            };
            watch.Timer.Start();
            return watch;
        }

        /// <summary>
        /// Reads and closes the message box Mono's MessageBox.Show opens next.
        /// </summary>
        public static IDisposable WhenMessageShown(Action<string> read)
        {
            return WhenShown<Form>(box =>
            {
                read((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.Close();
            }, "MessageBoxForm");
        }

        public static TControl Find<TControl>(Control parent, string name) where TControl : Control
        {
            return (TControl)parent.Controls.Find(name, true)[0];
        }

        public static void Click(Control parent, string name)
        {
            Find<Button>(parent, name).PerformClick();
        }
    }
}
