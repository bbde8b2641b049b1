/*
 * Tests that need the running service from the base class: the broken build policy judges changes
 * by the latest build of the build type that maps them, the service-side restricted paths policy
 * and its administration work through channels, the trigger dialog stores and edits triggers, and
 * the manager serves, pauses, resumes and stops. Each class gets freshly emptied tables and the
 * Nightly build type mapped to $/Proj/src.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Calrafen.BuildLab.AdminClient;
using Calrafen.BuildLab.Core;
using Calrafen.BuildLab.Core.Model;
using TfsBuildLab.Policies.BrokenBuild;
using Xunit;

namespace Calrafen.BuildLab.Tests
{
    [Collection("Database")]
    public class BrokenBuildPolicyTests : ServiceTests
    {
        [Fact]
        public void FailsChangesUnderABuildTypeWhoseLatestBuildFailed()
        {
            // Failed build 2 is newer than succeeded build 1, so Nightly counts as broken and the
            // message names build number Nightly_2. docs/b.txt lies outside Nightly's mapping and
            // passes.
            AddBuild(1, "Nightly", BuildStatus.Succeeded, DateTime.Now.AddHours(-2));
            AddBuild(2, "Nightly", BuildStatus.Failed, DateTime.Now.AddHours(-1));
            BrokenBuildPolicy policy = new BrokenBuildPolicy();

            Assert.Equal(new[] { "$/Proj/src/a.cs is included in a broken build [Nightly_2]. Please fix the build or notify the party resposible for the build break." },
                PendingCheckin.Evaluate(policy, "$/Proj/src/a.cs", "$/Proj/docs/b.txt"));

            // Only the latest build counts, so a succeeded build 3 clears the failure.
            AddBuild(3, "Nightly", BuildStatus.Succeeded, DateTime.Now);
            Assert.Empty(PendingCheckin.Evaluate(policy, "$/Proj/src/a.cs"));

            AddBuildType("Web", "build01", "$/Proj/web");
            // A build type with no builds is not broken.
            Assert.Empty(PendingCheckin.Evaluate(policy, "$/Proj/web/x.cs"));

            // With the service stopped, the policy returns one failure and also shows a message
            // box, whose text is captured here.
            Manager.Stop();
            string message = null;
            using (Ui.WhenMessageShown(text => message = text))
                Assert.StartsWith("An exception occured ... ", Assert.Single(PendingCheckin.Evaluate(policy, "$/Proj/src/a.cs")));
            Assert.StartsWith("Failed to connect to TFSBuildLab service on server 'localhost:9100'.", message);
        }
    }

    [Collection("Database")]
    public class ServiceRestrictedPathsPolicyTests : ServiceTests
    {
        [Fact]
        public void FailsChangesMatchingTheRestrictionsOfTheService()
        {
            IRestrictedPathsAdministration admin = Proxy<IRestrictedPathsAdministration>();
            // The arguments are pattern, name, type, reason and flag, the same restrictions as in
            // the dialog test, so the service-side policy is expected to give the same messages.
            admin.InsertRestriction(new CheckinRestriction("/Main/", "Main", "Text", "release freeze", false));
            admin.InsertRestriction(new CheckinRestriction("/Locked/", "Locked", "Text", "frozen", true));
            TfsBuildLab.Policies.RestrictedPaths.RestrictedPathsPolicy policy = new TfsBuildLab.Policies.RestrictedPaths.RestrictedPathsPolicy();

            Assert.Equal(new[] { "$/Proj/Main/a.cs is included in the restricted path [Main]. The reason for the restriction is due to: release freeze." },
                PendingCheckin.Evaluate(policy, "$/Proj/Main/a.cs", "$/Proj/Dev/b.cs"));
            Assert.Equal(new[] { "$/Proj/Locked/c.cs is included in the restricted path [Locked]. The reason for the restriction is due to: frozen." },
                PendingCheckin.Evaluate(policy, "$/Proj/Main/a.cs", "$/Proj/Locked/c.cs"));
        }
    }

    [Collection("Database")]
    public class ServiceRestrictionAdministrationTests : ServiceTests
    {
        [Fact]
        public void RestrictionsAreInsertedUpdatedAndDeletedByTheirIdThroughTheService()
        {
            IRestrictedPathsAdministration admin = Proxy<IRestrictedPathsAdministration>();
            // Joins the fields in a fixed order, and the bool prints as True or False.
            Func<CheckinRestriction, string> describe = r => string.Join(",", r.Path, r.Name, r.Type, r.Comment, r.BreakOnFirstViolation);

            admin.InsertRestriction(new CheckinRestriction("/Secret/", "Secret", "Deny", "no check-ins", true));
            CheckinRestriction stored = Assert.Single(admin.GetRestrictions());
            Assert.Equal("/Secret/,Secret,Deny,no check-ins,True", describe(stored));
            // The service assigns the Identity on insert, and the update and delete calls below
            // address the row by it.
            Assert.True(stored.Identity > 0);

            stored.Comment = "release freeze";
            stored.BreakOnFirstViolation = false;
            // The update is keyed by Identity: the row keeps it and takes the changed comment and
            // flag.
            admin.UpdateRestriction(stored);
            CheckinRestriction updated = Assert.Single(admin.GetRestrictions());
            Assert.Equal(stored.Identity, updated.Identity);
            Assert.Equal("/Secret/,Secret,Deny,release freeze,False", describe(updated));

            admin.DeleteRestriction(updated.Identity);
            Assert.Empty(admin.GetRestrictions());
        }
    }

    [Collection("Database")]
    public class TriggerFormTests : ServiceTests
    {
        [Fact]
        public void AddsEditsAndListsTriggersThroughTheService()
        {
            ITriggerAdministration triggers = Proxy<ITriggerAdministration>();
            IBuildTypeAdministration buildTypes = Proxy<IBuildTypeAdministration>();

            using (Ui.WhenShown<TriggerForm>(form =>
            {
                // After one click of ToggleMode the stored type is expected to be CheckinInclude.
                // The parameter grid has a row for each build type property, and only the row
                // given a value in its third cell is stored.
                Ui.Find<TextBox>(form, "Data").Text = "/src/";
                Ui.Click(form, "ToggleMode");
                Ui.Find<DataGridView>(form, "BuildServers").Rows.Add("build02");
                DataGridView parameters = Ui.Find<DataGridView>(form, "TriggerParameters");
                parameters.Rows.Cast<DataGridViewRow>().Single(row => (string)row.Cells[0].Value == "Configuration").Cells[2].Value = "Release";
                Ui.Click(form, "OK");
            }))
                new TriggerForm(triggers, buildTypes, "Proj", "Nightly").ShowDialog();

            Trigger stored = Assert.Single(buildTypes.LoadBuildType("Proj", "Nightly").Triggers.Values);
            Assert.Equal(TriggerType.CheckinInclude, stored.Type);
            Assert.Equal("/src/", stored.Data);
            Assert.Equal(new[] { "build02" }, stored.Servers);
            Assert.Equal(new Dictionary<string, string> { { "Configuration", "Release" } }, stored.Parameters);

            // Passing the stored trigger edits it in place, so there is still one trigger, with
            // the new data and the servers it had before.
            using (Ui.WhenShown<TriggerForm>(form =>
            {
                Ui.Find<TextBox>(form, "Data").Text = "/lib/";
                Ui.Click(form, "OK");
            }))
                new TriggerForm(triggers, buildTypes, stored, "Proj", "Nightly").ShowDialog();

            Trigger edited = Assert.Single(buildTypes.LoadBuildType("Proj", "Nightly").Triggers.Values);
            Assert.Equal("/lib/", edited.Data);
            Assert.Equal(new[] { "build02" }, edited.Servers);

            // The schedule trigger is added directly, and the overview is expected to list it but
            // not the check-in trigger; Cancel stores nothing.
            triggers.AddTriggerToBuildType("Proj", "Nightly", new Trigger(TriggerType.Schedule, "02:00", new List<string>(), new Dictionary<string, string>()));
            string overview = null;
            using (Ui.WhenShown<TriggerForm>(form =>
            {
                Ui.Find<ComboBox>(form, "Type").SelectedItem = TriggerType.Schedule;
                using (Ui.WhenMessageShown(text => overview = text))
                    Ui.Click(form, "ScheaduleOverview");
                Ui.Click(form, "Cancel");
            }))
                new TriggerForm(triggers, buildTypes, "Proj", "Nightly").ShowDialog();
            Assert.Equal("02:00 running build type Nightly" + Environment.NewLine, overview);
        }
    }

    [Collection("Database")]
    public class BuildManagerTests : ServiceTests
    {
        [Fact]
        public void ServesAfterStartHoldsTheQueueWhilePausedAndIsGoneAfterStop()
        {
            IBuildTypeAdministration buildTypes = Proxy<IBuildTypeAdministration>();
            // The build type comes from the files the base constructor writes: the mapped path
            // from WorkspaceMapping.xml and the parameters in PropertyGroup order.
            BuildType nightly = Assert.Single(buildTypes.ListBuildTypes(""));
            Assert.Equal(new[] { "$/Proj/src" }, nightly.WorkspaceMapping.MappedPaths);
            Assert.Equal(new[] { "BuildMachine", "BuildDirectoryPath", "Configuration" }, nightly.Parameters.Select(p => p.Name));

            // While the manager is paused, a matching check-in stays in dbo.Queue, and after
            // Resume it starts.
            Manager.Pause();
            Proxy<ITriggerAdministration>().AddTriggerToBuildType("Proj", "Nightly", new Trigger(TriggerType.CheckinInclude, "/src/", new List<string>(), new Dictionary<string, string>()));
            Post(PipelineTests.Checkin("$/Proj/src/a.cs"));
            System.Threading.Thread.Sleep(600);
            Assert.Equal(1, Count("dbo.Queue"));

            Manager.Resume();
            WaitFor(() => Count("dbo.Log WHERE EventType = 'BuildStarted'") == 1);

            Manager.Stop();
            // After Stop, a new channel can no longer reach the service.
            Assert.ThrowsAny<Exception>(() => Proxy<IBuildTypeAdministration>().ListBuildTypes(""));
        }
    }
}
