using System;
using System.Reflection;
using System.Windows.Forms;

// Windows Forms under Mono wants its dialogs one at a time
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Calrafen.BuildLab.Tests
{
    /// <summary>
    /// Drives the dialogs the code under test opens: once a form of type T is shown, the action
    /// runs on the UI thread.
    /// </summary>
    internal static class Ui
    {
        public static void WhenShown<T>(Action<T> action, string typeName = null) where T : Form
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is T && form.Visible && (typeName == null || form.GetType().Name == typeName))
                    {
                        timer.Stop();
                        timer.Dispose();
                        action((T)form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Reads and closes the message box Mono's MessageBox.Show opens next.
        /// </summary>
        public static void WhenMessageShown(Action<string> read)
        {
            WhenShown<Form>(box =>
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
