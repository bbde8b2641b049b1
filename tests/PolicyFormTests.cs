/*
 * A hand-made pending check-in drives check-in policies directly, and tests show the restricted
 * paths dialog and the progress dialog by letting Ui.WhenShown act on each form while ShowDialog
 * or Edit blocks. The restricted paths tests check which changes fail, the order of the messages
 * and what Cancel keeps. The progress tests check that the function runs once per item and what an
 * abort or a close does while an item is running.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Calrafen.BuildLab.AdminClient;
using Calrafen.BuildLab.Policies.RestrictedPaths;
using Microsoft.TeamFoundation.VersionControl.Client;
using Xunit;

namespace Calrafen.BuildLab.Tests
{
    internal class PendingCheckin : IPendingCheckin, IPendingCheckinPendingChanges, IPolicyEditArgs
    {
        readonly PendingChange[] _changes;
        readonly bool _isNew;

        public PendingCheckin(bool isNew, params string[] serverItems)
        {
            _isNew = isNew;
            // There is one PendingChange per server item, in the given order, and the order of the
            // failure messages follows it.
            _changes = System.Array.ConvertAll(serverItems, item => new PendingChange(item));
        }

        public IPendingCheckinPendingChanges PendingChanges { get { return this; } }
        public PendingChange[] CheckedPendingChanges { get { return _changes; } }
        public bool IsNew { get { return _isNew; } }

        /// <summary>
        /// Evaluates the policy, then gives the service time to close the sessions the policy
        /// opened: Mono's net.tcp listener can lose a connection that arrives while it is still
        /// closing the previous ones, and the client then waits for ever.
        /// </summary>
        public static string[] Evaluate(IPolicyEvaluation policy, params string[] serverItems)
        {
            // Policies are initialized with a check-in that is not new, and their failures come
            // back as messages in the order the policy returns them.
            policy.Initialize(new PendingCheckin(false, serverItems));
            string[] messages = System.Array.ConvertAll(policy.Evaluate(), failure => failure.Message);
            Thread.Sleep(300);
            return messages;
        }
    }

    public class RestrictedPathsPolicyTests
    {
        [Fact]
        public void EditTakesTheRowsOfTheDialogAndEvaluateFailsMatchingChanges()
        {
            RestrictedPathsPolicy policy = new RestrictedPathsPolicy();
            // Edit shows the dialog modally, so the action registered here fills it while Edit is
            // still running. The cells are pattern, name, reason and the flag that Locked sets.
            using (Ui.WhenShown<RestrictedPathsForm>(form =>
            {
                DataGridView grid = Ui.Find<DataGridView>(form, "PathsGridView");
                grid.Rows.Add("/Main/", "Main", "release freeze", false);
                grid.Rows.Add("\\.sql$", "Database", "ask the DBA", false);
                grid.Rows.Add("/Locked/", "Locked", "frozen", true);
                Ui.Click(form, "OK");
            }))
                Assert.True(policy.Edit(new PendingCheckin(true)));

            // b.sql matches both Main and the \.sql$ pattern and gets one message for each, while
            // Dev/a.cs matches nothing and gets none.
            Assert.Equal(new[]
            {
                "$/Proj/Main/a.cs is included in the restricted path [Main]. The reason for the restriction is due to: release freeze.",
                "$/Proj/Main/b.sql is included in the restricted path [Main]. The reason for the restriction is due to: release freeze.",
                "$/Proj/Main/b.sql is included in the restricted path [Database]. The reason for the restriction is due to: ask the DBA."
            }, PendingCheckin.Evaluate(policy, "$/Proj/Main/a.cs", "$/Proj/Dev/a.cs", "$/Proj/Main/b.sql"));
            // a.cs matches Main and comes first, but only the Locked message is expected: a change
            // that matches a flagged restriction leaves that message alone.
            Assert.Equal(new[] { "$/Proj/Locked/c.cs is included in the restricted path [Locked]. The reason for the restriction is due to: frozen." },
                PendingCheckin.Evaluate(policy, "$/Proj/Main/a.cs", "$/Proj/Locked/c.cs"));

            // Clearing the rows and cancelling makes Edit return false and keeps the earlier
            // restrictions, as the single Main failure below shows.
            using (Ui.WhenShown<RestrictedPathsForm>(form =>
            {
                Ui.Find<DataGridView>(form, "PathsGridView").Rows.Clear();
                Ui.Click(form, "Cancel");
            }))
                Assert.False(policy.Edit(new PendingCheckin(false)));
            Assert.Single(PendingCheckin.Evaluate(policy, "$/Proj/Main/a.cs"));
        }
    }

    public class ProgressFormTests
    {
        [Fact]
        public void RunsTheFunctionForEachBuildUntilAbortedOrClosedAndStaysUntilTheRunningOneEnds()
        {
            List<string> processed = new List<string>();
            // With no stop, the dialog closes by itself once the function has run for every item
            // in list order.
            new ProgressForm("Deleting", new List<string> { "uri1", "uri2", "uri3" }, uri => { processed.Add(uri); return uri; }).ShowDialog();
            Assert.Equal(new[] { "uri1", "uri2", "uri3" }, processed);

            // Abort and closing the window
            foreach (Action<ProgressForm> stop in new Action<ProgressForm>[] { form => Ui.Click(form, "Abort"), form => form.Close() })
            {
                processed.Clear();
                // The function blocks until the stop action has run. That action runs on the UI
                // thread, so the function must run on another thread, or the dialog would never be
                // stopped.
                ManualResetEvent aborted = new ManualResetEvent(false);
                using (Ui.WhenShown<ProgressForm>(form =>
                {
                    stop(form);
                    aborted.Set();
                }))
                    new ProgressForm("Deleting", new List<string> { "uri1", "uri2", "uri3" }, uri =>
                    {
                        aborted.WaitOne();
                        Thread.Sleep(200);
                        processed.Add(uri);
                        return uri;
                    }).ShowDialog();
                // The item that was already running finishes and is recorded, and no later item
                // starts.
                Assert.Equal(new[] { "uri1" }, processed);
            }
        }
    }
}
