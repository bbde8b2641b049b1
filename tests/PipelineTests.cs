/*
 * End-to-end tests that post server events to the running service and check what it does with
 * them: a check-in queues the build types whose triggers match, a failed start moves to the next
 * server, a schedule whose time has passed is queued once, and a build completion applies the
 * retention policy. Each test starts from the base constructor's state and reads the outcome from
 * dbo.Log, dbo.Queue and the builds folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calrafen.BuildLab.BuildTasks;
using Calrafen.BuildLab.Core;
using Calrafen.BuildLab.Core.Data;
using Calrafen.BuildLab.Core.Model;
using Xunit;

namespace Calrafen.BuildLab.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, which these need because each truncates
    /// and refills the same tables and folder.
    /// </summary>
    [Collection("Database")]
    public class PipelineTests : ServiceTests
    {
        internal static string Checkin(params string[] paths)
        {
            // Each path becomes one Artifact whose Item is its file name, whose Folder is its
            // directory and whose ServerItem is the whole path; the committer alice is the value
            // the queue log later shows as TriggeredBy.
            return "<CheckinEvent><Number>12</Number><Committer>alice</Committer><TeamProject>Proj</TeamProject><Comment>fix</Comment><Artifacts>" +
                string.Concat(paths.Select(p => "<Artifact ArtifactType=\"VersionedItem\" ChangeType=\"edit\" Item=\"" + Path.GetFileName(p) + "\" Folder=\"" + Path.GetDirectoryName(p) + "\" ServerItem=\"" + p + "\" />")) +
                "</Artifacts></CheckinEvent>";
        }

        const string Completion = "<BuildCompletionEvent><TeamProject>Proj</TeamProject><Title>Nightly_3 completed</Title><Type>Nightly</Type></BuildCompletionEvent>";

        static void AddTrigger(string buildType, TriggerType type, string data, string servers = "", string parameters = "")
        {
            Proxy<ITriggerAdministration>().AddTriggerToBuildType("Proj", buildType, BuildTypeTests.Make(0, type, data, servers, parameters));
        }

        static string[] Builds()
        {
            // Returns the text of each build record, or an empty array when no build has created
            // the folder yet.
            return Directory.Exists(Path.Combine(Folder, "builds")) ? Directory.GetFiles(Path.Combine(Folder, "builds")).Select(File.ReadAllText).ToArray() : new string[0];
        }

        static string StartedUri()
        {
            // The tests call this only once exactly one BuildStarted row exists.
            return (string)DatabaseFixture.Query(DatabaseFixture.Name, "SELECT BuildUri FROM dbo.Log WHERE EventType = 'BuildStarted'");
        }

        [Fact]
        public void CheckinQueuesMatchingBuildTypesAndTheStartedBuildKeepsItsParameters()
        {
            AddBuildType("Docs", "build01", "$/Proj/docs");
            // Nightly's trigger lists build02 and overrides Configuration, yet the build is
            // expected on build01, the machine in Nightly's own project file, with the override
            // readable through the build's URI.
            AddTrigger("Nightly", TriggerType.CheckinInclude, "/src/", "build02", "Configuration=Release");
            AddTrigger("Docs", TriggerType.CheckinInclude, "/src/");
            // Docs's include also matches /src/, but its exclude pattern matches a.cs, so the
            // check-in queues only Nightly.
            AddTrigger("Docs", TriggerType.CheckinExclude, "\\.cs$");

            Post(Checkin("$/Proj/src/a.cs"));

            WaitFor(() => Count("dbo.Log WHERE EventType = 'BuildStarted'") == 1);
            Assert.Equal(1, Count("dbo.Log WHERE EventType = 'Queued' AND BuildType = 'Nightly' AND TriggeredBy = 'alice'"));
            Assert.Equal(1, Count("dbo.Log WHERE EventType = 'Queued'"));
            string build = Assert.Single(Builds());
            Assert.Contains("<BuildType>Nightly</BuildType>", build);
            Assert.Contains("<BuildMachine>build01</BuildMachine>", build);

            LoadOverriddenProperty task = new LoadOverriddenProperty { BuildUri = StartedUri(), PropertyToLoad = "Configuration" };
            Assert.True(task.Execute());
            Assert.Equal("Release", task.Value);
            System.Threading.Thread.Sleep(300); // as PendingCheckin.Evaluate does
            task = new LoadOverriddenProperty { BuildUri = StartedUri(), PropertyToLoad = "Platform" };
            // Platform is not among the trigger's parameters, so Execute returns false and Value
            // is empty.
            Assert.False(task.Execute());
            Assert.Equal("", task.Value);
        }

        [Fact]
        public void AFailedStartMovesOnToTheNextServerAndTheEntryIsGoneAfterTheLast()
        {
            AddBuildType("Broken", "build09", "$/Proj/src");
            AddBuildType("Lost", "build07", "$/Proj/src");
            // build09 and build08 are not in the buildmachines file, so three failures are
            // expected: two for Broken, which then starts on build02, and one for Lost on build07,
            // after which Lost has no server left and the queue is empty.
            AddTrigger("Broken", TriggerType.CheckinInclude, "/src/", "build08;build02");
            AddTrigger("Lost", TriggerType.CheckinInclude, "/src/");

            Post(Checkin("$/Proj/src/a.cs"));

            WaitFor(() => Count("dbo.Log WHERE EventType = 'BuildStartFailed'") == 3 && Count("dbo.Queue") == 0);
            Assert.Equal(1, Count("dbo.Log WHERE EventType = 'BuildStartFailed' AND BuildType = 'Lost'"));
            string build = Assert.Single(Builds());
            Assert.Contains("<BuildType>Broken</BuildType>", build);
            Assert.Contains("<BuildMachine>build02</BuildMachine>", build);
        }

        [Fact]
        public void AScheduleWhoseTimePassedIsQueuedOnce()
        {
            // A 00:00 schedule has already passed on the day the test runs; the one-second pause
            // after the start checks that it is not queued a second time.
            AddTrigger("Nightly", TriggerType.Schedule, "00:00");

            WaitFor(() => Count("dbo.Log WHERE EventType = 'BuildStarted'") == 1);
            System.Threading.Thread.Sleep(1000);
            Assert.Equal(1, Count("dbo.Log WHERE EventType = 'Queued'"));
            Assert.Single(Builds());
        }

        [Fact]
        public void BuildCompletionDeletesTheBuildsThePolicyDoesNotKeep()
        {
            ((IBuildTypeRepository)new BuildTypeRepository()).AddRetentionPolicyToBuildType("Proj", "Nightly", BuildStatus.Any, BuildQuality.Any, RetentionPolicyType.Builds, 1);
            // The policy keeps one build of any status and quality. Builds 1, 2 and 3 finished
            // three, two and one hours ago, so only build 3, the newest, should remain.
            AddBuild(1, "Nightly", BuildStatus.Succeeded, DateTime.Now.AddHours(-3));
            AddBuild(2, "Nightly", BuildStatus.Failed, DateTime.Now.AddHours(-2));
            AddBuild(3, "Nightly", BuildStatus.Succeeded, DateTime.Now.AddHours(-1));

            Post(Completion);

            // There is no wait before these checks, so the deletions are expected to be done by
            // the time Post returns.
            Assert.Equal(new[] { "3.xml" }, Directory.GetFiles(Path.Combine(Folder, "builds")).Select(Path.GetFileName));
            Assert.Equal(2, Count("dbo.Log WHERE EventType = 'Delete' AND BuildType = 'Nightly' AND BuildUri IN ('vstfs:///Build/Build/1', 'vstfs:///Build/Build/2')"));
            Assert.Equal(1, Count("dbo.Log WHERE EventType = 'BuildCompletion'"));
        }
    }
}
