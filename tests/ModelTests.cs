/*
 * Unit tests of the model classes, run in memory without the database. BuildType tests build
 * changesets and triggers with small helpers, then check trigger matching, server choice and build
 * parameters. Changeset tests convert a version control changeset and a check-in event's XML.
 * RetentionPolicy tests pass a delete delegate and a log callback, recording deletions and log
 * lines in per-test lists. TeamBuild tests check conversion from BuildData and a data contract
 * round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Calrafen.BuildLab.Core.Model;
using Microsoft.TeamFoundation.Build.Proxy;
using Xunit;
using Vc = Microsoft.TeamFoundation.VersionControl.Client;

namespace Calrafen.BuildLab.Tests
{
    public class BuildTypeTests
    {
        /// <summary>
        /// Builds a changeset in which only each item's full path is set.
        /// </summary>
        internal static Changeset Changes(int id, params string[] paths)
        {
            Changeset cs = new Changeset();
            cs.Id = id;
            foreach (string path in paths)
            {
                VersionedItem item = new VersionedItem();
                item.FullPath = path;
                cs.VersionedItems.Add(item);
            }
            return cs;
        }

        /// <summary>
        /// Uses "build01" as the default server and keys each trigger by its ID, so the IDs given
        /// should differ.
        /// </summary>
        internal static BuildType WithTriggers(params Trigger[] triggers)
        {
            BuildType buildType = new BuildType("Proj", "Nightly");
            buildType.DefaultBuildServer = "build01";
            foreach (Trigger t in triggers)
                buildType.Triggers.Add(t.ID, t);
            return buildType;
        }

        /// <summary>
        /// Servers are ';'-separated and parameters are "key=value" pairs joined by ';'.
        /// RemoveEmptyEntries makes an empty string give an empty list.
        /// </summary>
        internal static Trigger Make(int id, TriggerType type, string data, string servers = "", string parameters = "")
        {
            List<string> serverList = new List<string>(servers.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            Dictionary<string, string> parameterList = new Dictionary<string, string>();
            foreach (string p in parameters.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                parameterList.Add(p.Split('=')[0], p.Split('=')[1]);
            return new Trigger(null, id, type, data, serverList, parameterList);
        }

        [Fact]
        public void FiresWhenAFileMatchesAnIncludeAndNoExclude()
        {
            // The include matches paths under $/Proj/src/ and the exclude matches .txt files. The
            // Schedule trigger plays no part in check-in matching.
            BuildType buildType = WithTriggers(Make(1, TriggerType.CheckinInclude, "^\\$/Proj/src/"), Make(2, TriggerType.CheckinExclude, "\\.txt$"), Make(3, TriggerType.Schedule, "02:00"));

            // a.cs matches the include and no exclude, so the changeset fires even though b.txt is
            // excluded.
            Assert.True(buildType.HasMatchingTrigger(Changes(1, "$/Proj/src/a.cs", "$/Proj/src/b.txt")));
            Assert.False(buildType.HasMatchingTrigger(Changes(2, "$/Proj/src/b.txt")));
            Assert.False(buildType.HasMatchingTrigger(Changes(3, "$/Other/src/a.cs")));
            // Neither file qualifies: b.txt is excluded and the other path misses the include.
            Assert.False(buildType.HasMatchingTrigger(Changes(4, "$/Proj/src/b.txt", "$/Other/src/a.cs")));
            // Adding a second exclude that also hits b.txt changes nothing, because a.cs alone
            // still qualifies.
            Assert.True(WithTriggers(Make(1, TriggerType.CheckinInclude, "^\\$/Proj/src/"), Make(2, TriggerType.CheckinExclude, "\\.txt$"), Make(3, TriggerType.CheckinExclude, "/b\\."))
                .HasMatchingTrigger(Changes(5, "$/Proj/src/b.txt", "$/Proj/src/a.cs")));
        }

        [Fact]
        public void AvailableBuildServersStartWithTheDefaultAndListEachOnce()
        {
            // Triggers 1 and 2 match a.cs, but trigger 3 does not.
            BuildType buildType = WithTriggers(Make(1, TriggerType.CheckinInclude, "/src/", "build02;build01"), Make(2, TriggerType.CheckinInclude, "\\.cs$", "build03;build02"), Make(3, TriggerType.CheckinInclude, "/docs/", "build09"));

            List<string> servers = buildType.GetAvailableBuildServers(new List<Changeset> { Changes(1, "$/Proj/src/a.cs") });

            // The default comes first, then matching triggers' servers in order with repeats
            // dropped, so build09 from the unmatched trigger is absent.
            Assert.Equal(new[] { "build01", "build02", "build03" }, servers);
        }

        [Fact]
        public void BuildParametersHoldTheChangesetAndThoseOfMatchingIncludeTriggers()
        {
            BuildType buildType = WithTriggers(Make(1, TriggerType.CheckinInclude, "/src/", "", "Configuration=Release"), Make(2, TriggerType.CheckinInclude, "/docs/", "", "Docs=true"), Make(3, TriggerType.CheckinExclude, "/src/", "", "Excluded=true"));

            Dictionary<string, string> parameters = buildType.GetBuildParametersForMatchingTriggers(Changes(42, "$/Proj/src/a.cs", "$/Proj/src/b.cs"));

            // ChangesetID plus Configuration. The /docs/ include does not match, and the exclude's
            // parameters are left out even though its pattern matches.
            Assert.Equal(2, parameters.Count);
            Assert.Equal("42", parameters["ChangesetID"]);
            Assert.Equal("Release", parameters["Configuration"]);
        }
    }

    public class ChangesetTests
    {
        static Vc.Change Change(string path, Vc.ItemType type)
        {
            Vc.Change change = new Vc.Change();
            change.Item = new Vc.Item();
            change.Item.ServerItem = path;
            change.Item.ItemType = type;
            return change;
        }

        [Fact]
        public void CreateFromObjectKeepsFilesSplitAtTheLastSlash()
        {
            Vc.Changeset source = new Vc.Changeset();
            source.ChangesetId = 7;
            source.Committer = "alice";
            // The folder change is dropped. The file is split at its last slash, and the folder
            // part keeps the trailing slash.
            source.Changes = new[] { Change("$/Proj/src", Vc.ItemType.Folder), Change("$/Proj/src/a.cs", Vc.ItemType.File) };

            Changeset cs = Changeset.CreateFromObject(source);

            Assert.Equal(7, cs.Id);
            Assert.Equal("alice", cs.Comitter);
            VersionedItem item = Assert.Single(cs.VersionedItems);
            Assert.Equal("a.cs", item.Name);
            Assert.Equal("$/Proj/src/", item.Folder);
            Assert.Equal("$/Proj/src/a.cs", item.FullPath);
        }

        [Fact]
        public void CreateFromEventSkipsMergeArtifacts()
        {
            // The Changeset artifact is not an item, and the merge item is skipped, leaving only
            // the edit.
            CheckinEvent checkin = Core.Common.Deserialize<CheckinEvent>(
                "<CheckinEvent><Number>9</Number><Committer>bob</Committer><TeamProject>Proj</TeamProject><Artifacts>" +
                "<Artifact ArtifactType=\"Changeset\" ServerItem=\"vstfs:///VersionControl/Changeset/9\" />" +
                "<Artifact ArtifactType=\"VersionedItem\" ChangeType=\"edit\" Item=\"a.cs\" Folder=\"$/Proj/src\" ServerItem=\"$/Proj/src/a.cs\" />" +
                "<Artifact ArtifactType=\"VersionedItem\" ChangeType=\"merge\" Item=\"b.cs\" Folder=\"$/Proj/src\" ServerItem=\"$/Proj/src/b.cs\" />" +
                "</Artifacts></CheckinEvent>");

            Changeset cs = Changeset.CreateFromEvent(checkin);

            Assert.Equal(9, cs.Id);
            Assert.Equal("bob", cs.Comitter);
            Assert.Equal("$/Proj/src/a.cs", Assert.Single(cs.VersionedItems).FullPath);
        }
    }

    public class RetentionPolicyTests
    {
        /// <summary>
        /// Each test instance fills its own lists, so the assertions see only that test's deletions
        /// and log lines.
        /// </summary>
        readonly List<string> _deleted = new List<string>();
        readonly List<string> _log = new List<string>();

        /// <summary>
        /// Every build is Succeeded and named by its number n, so the delegates can pick builds
        /// from the URI ending.
        /// </summary>
        static TeamBuild Build(int n, DateTime finished)
        {
            BuildData data = new BuildData();
            data.BuildUri = "vstfs:///Build/Build/" + n;
            data.BuildType = "Nightly";
            data.BuildStatusId = (int)BuildStatus.Succeeded;
            data.FinishTime = finished;
            return new TeamBuild(data);
        }

        void Enforce(RetentionPolicyType type, int quantity, List<TeamBuild> builds, RetentionPolicy.DeleteBuildDelegate delete)
        {
            BuildType parent = new BuildType("Proj", "Nightly");
            // Any status and Any quality let every build fall under the policy. The log callback
            // records the event type, project, build type, URI and message, and drops the user.
            new RetentionPolicy(parent, 1, BuildStatus.Any, BuildQuality.Any, type, quantity).EnforceRetentionPolicy(builds, delete,
                (eventType, teamProject, buildType, user, uri, message) => _log.Add(eventType + " " + teamProject + " " + buildType + " " + uri + " " + message));
        }

        /// <summary>
        /// Succeeds, records the URI and leaves the failure message empty.
        /// </summary>
        bool Delete(string uri, out string failureMessage)
        {
            failureMessage = "";
            _deleted.Add(uri);
            return true;
        }

        [Fact]
        public void ByDaysDeletesBuildsOlderThanTheQuantityAndGoesOnAfterAFailure()
        {
            DateTime now = DateTime.Now;
            // With a three-day limit, builds 1, 4 and 2 (10, 7 and 5 days old) are due and build 3
            // is kept. They are attempted oldest first: a thrown exception and a false return are
            // each logged, and enforcement goes on.
            Enforce(RetentionPolicyType.Days, 3, new List<TeamBuild> { Build(1, now.AddDays(-10)), Build(2, now.AddDays(-5)), Build(3, now.AddDays(-1)), Build(4, now.AddDays(-7)) },
                (string uri, out string failureMessage) =>
                {
                    if (uri.EndsWith("/1"))
                        throw new InvalidOperationException("drop share offline");
                    if (uri.EndsWith("/4"))
                    {
                        failureMessage = "build locked";
                        return false;
                    }
                    return Delete(uri, out failureMessage);
                });

            Assert.Equal(new[] { "vstfs:///Build/Build/2" }, _deleted);
            Assert.Equal(3, _log.Count);
            // Only the start is compared, since the exception's text may go on after its type and
            // message.
            Assert.StartsWith("Delete Proj Nightly vstfs:///Build/Build/1 EnforceNumberOfDaysPolicy failed due to: System.InvalidOperationException: drop share offline", _log[0]);
            Assert.Equal("Delete Proj Nightly vstfs:///Build/Build/4 EnforceNumberOfDaysPolicy failed due to: build locked", _log[1]);
            // A successful delete is logged with an empty message, hence the trailing space.
            Assert.Equal("Delete Proj Nightly vstfs:///Build/Build/2 ", _log[2]);
        }

        [Fact]
        public void ByBuildsKeepsTheNewestAmongBuildsOfTheSameFinishTimeAndLogsAFailedDelete()
        {
            DateTime finished = DateTime.Now.AddDays(-1);
            // Keeping one build spares the newest, build 4. The three builds with the same finish
            // time are attempted in the order 1, 2, 3.
            Enforce(RetentionPolicyType.Builds, 1, new List<TeamBuild> { Build(1, finished), Build(2, finished), Build(3, finished), Build(4, DateTime.Now) },
                (string uri, out string failureMessage) =>
                {
                    if (uri.EndsWith("/2"))
                    {
                        failureMessage = "build locked";
                        return false;
                    }
                    return Delete(uri, out failureMessage);
                });

            Assert.Equal(new[] { "vstfs:///Build/Build/1", "vstfs:///Build/Build/3" }, _deleted);
            Assert.Equal(new[]
            {
                "Delete Proj Nightly vstfs:///Build/Build/1 ",
                "Delete Proj Nightly vstfs:///Build/Build/2 EnforceNumberOfBuildsPolicy failed due to: build locked",
                "Delete Proj Nightly vstfs:///Build/Build/3 "
            }, _log);
        }
    }

    public class TeamBuildTests
    {
        [Fact]
        public void StatusIsCastAndQualityTextConverted()
        {
            BuildData data = new BuildData();
            // Status id 3 is cast to Failed, and the quality text "UAT Passed" maps to
            // UserAcceptanceTestsPassed.
            data.BuildStatusId = 3;
            data.BuildQuality = "UAT Passed";
            TeamBuild build = new TeamBuild(data);
            Assert.Equal(BuildStatus.Failed, build.Status);
            Assert.Equal(BuildQuality.UserAcceptanceTestsPassed, build.Quality);

            // The same text in lower case finds no match, so quality falls back to Any; a new
            // TeamBuild is built to read the changed data.
            data.BuildQuality = "uat passed";
            Assert.Equal(BuildQuality.Any, new TeamBuild(data).Quality);
        }

        [Fact]
        public void DropLocationIsReadAfterDataContractDeserialization()
        {
            BuildData data = new BuildData();
            data.DropLocation = "/drops/Nightly_1";
            // DropLocation must survive a write and read with DataContractSerializer.
            DataContractSerializer serializer = new DataContractSerializer(typeof(TeamBuild));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, new TeamBuild(data));
                stream.Position = 0;
                Assert.Equal("/drops/Nightly_1", ((TeamBuild)serializer.ReadObject(stream)).DropLocation);
            }
        }
    }
}
