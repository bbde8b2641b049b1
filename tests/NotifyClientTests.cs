/*
 * Tests the notify client. One test drives the configuration form and its add dialog through the
 * Ui helpers, whose WhenShown callbacks act on each form once it is shown. The other joins the
 * "Database" collection, posts a check-in and a build completion through the ServiceTests base,
 * and checks the messages a subscribed listener receives. The form test records what it sees into
 * locals inside the callbacks and asserts only after ShowDialog has returned.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using Calrafen.BuildLab.Core.Model;
using Calrafen.BuildLab.Core.SubscriptionService;
using Calrafen.BuildLab.NotifyClient;
using Xunit;

namespace Calrafen.BuildLab.Tests
{
    public class NotifyClientFormTests
    {
        /// <summary>
        /// Presses and releases the left button over a cell, as a user's click does.
        /// </summary>
        static void ClickCell(DataGridView grid, int column, int row)
        {
            // The rectangle is in grid client coordinates; the press goes at its centre.
            Rectangle cell = grid.GetCellDisplayRectangle(column, row, false);
            MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
            // OnMouseDown and OnMouseUp are protected on DataGridView, so they are called by
            // reflection to select the cell as a real click would.
            foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(DataGridView).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { press });
        }

        [Fact]
        public void AddPutsTheDialogsNotificationInTheListAndGridAndDeleteRemovesTheSelectedRow()
        {
            Notification kept = new Notification("1", "Proj", NotificationType.Build, "Nightly");
            Program.RegisteredNotifications = new List<Notification> { kept };
            List<string> added = null, afterDelete = null;
            // Both flags start opposite to the expected values, so the asserts fail if the form
            // callback never runs.
            bool enabledBeforeClick = true, enabledAfterClick = false;

            // Registered before the form is shown, so it is ready when the AddNotification click
            // opens the dialog.
            using (Ui.WhenShown<AddNotification>(dialog =>
            {
                Ui.Find<ComboBox>(dialog, "Project").SelectedItem = "Other";
                Ui.Find<ComboBox>(dialog, "Type").SelectedItem = NotificationType.Checkin;
                Ui.Find<TextBox>(dialog, "Data").Text = @"\.cs$";
                Ui.Click(dialog, "OK");
            }))
            using (Ui.WhenShown<ConfigForm>(form =>
            {
                DataGridView grid = Ui.Find<DataGridView>(form, "NotificationGridView");
                Button delete = Ui.Find<Button>(form, "DeleteNotification");
                Ui.Click(form, "AddNotification");
                added = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Project"].Value + " " + r.Cells["Type"].Value + " " + r.Cells["Data"].Value).ToList();

                enabledBeforeClick = delete.Enabled;
                // Row 1 is the notification just added; selecting it enables the delete button.
                ClickCell(grid, 1, 1);
                enabledAfterClick = delete.Enabled;
                delete.PerformClick();
                afterDelete = grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["ID"].Value).ToList();
                // Closing the form ends ShowDialog, which lets the asserts below run.
                form.Close();
            }))
                new ConfigForm(new List<TeamProject> { new TeamProject("Proj"), new TeamProject("Other") }).ShowDialog();

            Assert.Equal(new[] { "Proj Build Nightly", @"Other Checkin \.cs$" }, added);
            // Delete is disabled until a row is clicked.
            Assert.False(enabledBeforeClick);
            Assert.True(enabledAfterClick);
            Assert.Equal(new[] { "1" }, afterDelete);
            Assert.Equal(new[] { kept }, Program.RegisteredNotifications);
        }
    }

    /// <summary>
    /// Shares the single "Database" collection, so these posts never run alongside the other
    /// database tests.
    /// </summary>
    [Collection("Database")]
    public class NotifyClientServiceTests : ServiceTests
    {
        [Fact]
        public void MatchingNotificationsOfAPostedEventGiveTheirMessage()
        {
            Notification checkinOther = new Notification("1", "Proj", NotificationType.Checkin, @"\.sql$");
            Notification buildOther = new Notification("2", "Proj", NotificationType.Build, "Weekly");
            Notification checkin = new Notification("3", "Proj", NotificationType.Checkin, @"/src/.*\.cs$");
            Notification build = new Notification("4", "Proj", NotificationType.Build, "Nightly");
            // The ones that don't match come first: once a matching one has spoken, they were asked
            Program.RegisteredNotifications = new List<Notification> { checkinOther, buildOther, checkin, build };
            List<string> messages = new List<string>();
            NotificationListener listener = new NotificationListener();
            // The list is locked on each add, and the test waits below for its count to change.
            listener.NotificationReceived += message => { lock (messages) messages.Add(message); };
            ISubscriptionService subscription = listener.Subscribe();

            // Only a.cs matches the /src/ .cs pattern, and the expected message lists just that
            // one item.
            Post(PipelineTests.Checkin("$/Proj/doc/readme.txt", "$/Proj/src/a.cs"));
            // Waiting for the first message before the next post fixes the order of the messages.
            WaitFor(() => messages.Count == 1);
            string completionXml = "<BuildCompletionEvent><TeamProject>Proj</TeamProject><Title>Nightly_7 completed</Title><Type>Nightly</Type>" +
                "<BuildMachine>build01</BuildMachine><Configuration>Debug</Configuration><CompletionStatus>Successfully Completed</CompletionStatus>" +
                "<Url>http://tfs/Build/7</Url></BuildCompletionEvent>";
            Post(completionXml);
            WaitFor(() => messages.Count == 2);
            ((ICommunicationObject)subscription).Abort();

            // Exactly two messages: the .sql and Weekly notifications match neither event and add
            // nothing.
            Assert.Equal(2, messages.Count);
            Assert.Equal("alice just checkedin changeset number 12 in team project Proj\n\nComment: \n   fix\n\nContaining ( 1 items ): \n   $/Proj/src/a.cs", messages[0]);
            // Only the "Nightly" notification matches the event's Type. The message is built from
            // the machine, configuration, completion status and URL.
            Assert.Equal("build01 finnished building Debug for team project Proj with the completion status of [ Successfully Completed ] the uri for the build is: \n   http://tfs/Build/7",
                messages[1]);
        }
    }
}
