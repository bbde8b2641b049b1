/*
 * Exercises the repositories and both build logs against the PostgreSQL database that
 * DatabaseFixture installs. Every class joins the "Database" collection, so xUnit runs them one
 * after another and they share that single install. Tests keep out of each other's way through
 * fresh data: the install test uses its own database, the queue test empties the queue first, and
 * the build type and log tests each use a team project named with a new Guid. Where the repository
 * interfaces can't show a result, the tests read the database directly through
 * DatabaseFixture.Query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calrafen.BuildLab.Core.Data;
using Calrafen.BuildLab.Core.Model;
using Xunit;

namespace Calrafen.BuildLab.Tests
{
	[Collection("Database")]
	public class DatabaseInstallTests
	{
		[Fact]
		public void InstallerCreatesTablesLoginAndDataAndAgainIsQuiet()
		{
			// A new database name, so the installer starts from nothing and the shared fixture
			// database is left alone.
			string name = "buildlab_" + Guid.NewGuid().ToString("N");
			try
			{
				DatabaseFixture.Install(name, "BUILDLAB\\Install Test");
				// PostgreSQL returns count(*) as bigint, which arrives as a long, hence 6L; the
				// install is expected to leave six tables in the dbo schema.
				Assert.Equal(6L, DatabaseFixture.Query(name, "SELECT count(*) FROM pg_tables WHERE schemaname = 'dbo'"));
				// The account passed to Install is looked up as a role name, and it must be able
				// to insert into dbo.queue.
				Assert.Equal(true, DatabaseFixture.Query(name, "SELECT has_table_privilege(@p0, 'dbo.queue', 'INSERT')", "BUILDLAB\\Install Test"));
				Assert.Equal(1, DatabaseFixture.Query(name, "SELECT Version FROM dbo.DatabaseVersion"));

				// A second install on the same database must still return without error and must
				// not add another version row.
				DatabaseFixture.Install(name, "BUILDLAB\\Install Test");
				Assert.Equal(1L, DatabaseFixture.Query(name, "SELECT count(*) FROM dbo.DatabaseVersion"));
			}
			finally
			{
				// Runs even when an assertion fails, so the Guid-named databases do not pile up.
				DatabaseFixture.Drop(name);
			}
		}
	}

	[Collection("Database")]
	public class DatabaseQueueTests
	{
		private readonly IBuildQueueRepository _queue = new BuildQueueRepository();
		/// <summary>
		/// This cast only works if the repository object also implements the admin interface.
		/// </summary>
		private IBuildQueueRepositoryAdmin Admin { get { return (IBuildQueueRepositoryAdmin)_queue; } }

		/// <summary>
		/// Empties the queue, then pushes entries given as "project/type/servers/user/changeset[/Config]".
		/// </summary>
		private int[] Push(params string[] entries)
		{
			// Empty filters list every entry. The queue lives in the shared database and the other
			// queue test leaves entries behind, so it is cleared first.
			foreach (QueueEntry e in Admin.ListQueuedBuilds("", ""))
			{
				Admin.RemoveBuildFromQueue(e.ID);
			}
			foreach (string entry in entries)
			{
				string[] f = entry.Split('/');
				// "TP/A/s1;s2/alice/42/Release" splits into TP, A, "s1;s2", alice, 42 and a Config
				// override of Release. "TP/B/s3//" gives an empty user and a null changeset. ID 0
				// is passed because the database assigns the real one.
				_queue.PushBuildToQueue(new QueueEntry(0, f[0], f[1], f[2], f[3], f[4] == "" ? (int?)null : int.Parse(f[4]),
					f.Length > 5 ? new Dictionary<string, string> { { "Config", f[5] } } : new Dictionary<string, string>()));
			}
			// The real IDs are read back in listing order, which the tests take to be push order.
			return Admin.ListQueuedBuilds("", "").Select(e => e.ID).ToArray();
		}

		[Fact]
		public void PushPeekPopCountAndDeliveryAttempts()
		{
			int[] ids = Push("TP/A/s1;s2/alice/42/Release", "TP/B/s3//", "TP/C/s4/carol/7");
			Assert.Equal(3L, _queue.QueueEntryCount());

			// -1 peeks at the head of the queue. The entry was pushed with "s1;s2" but reports
			// only its first server, s1.
			QueueEntry a = _queue.PeekNextBuildOnQueue(-1);
			Assert.Equal(new object[] { ids[0], "TP", "A", "s1", "alice", 42, "Release" },
				new object[] { a.ID, a.TeamProjectName, a.BuildTypeName, a.BuildServer, a.TriggeringUser, a.TriggeringChangesetID, a.OverriddenBuildParameters["Config"] });
			// Given an ID, peek returns that entry even when it is not at the head.
			QueueEntry b = _queue.PeekNextBuildOnQueue(ids[1]);
			// An empty user comes back as "", a missing changeset as null, and no overrides as an
			// empty dictionary.
			Assert.Equal(new object[] { "B", "s3", "", null, 0 },
				new object[] { b.BuildTypeName, b.BuildServer, b.TriggeringUser, b.TriggeringChangesetID, b.OverriddenBuildParameters.Count });

			Assert.Equal("B", _queue.PopBuildFromQueue(ids[1]).BuildTypeName);
			// One delivery attempt moves entry A on to its next server, s2, without removing it.
			_queue.IncrementBuildDeliveryAttempts(ids[0]);
			Assert.Equal("s2", _queue.PeekNextBuildOnQueue(-1).BuildServer);
			Assert.Equal(2L, _queue.QueueEntryCount());
			// A second attempt with no server left takes the entry off the queue, dropping the
			// count to 1.
			_queue.IncrementBuildDeliveryAttempts(ids[0]);
			Assert.Equal(1L, _queue.QueueEntryCount());

			QueueEntry c = _queue.PopBuildFromQueue(-1);
			Assert.Equal(new object[] { ids[2], "C", "s4" }, new object[] { c.ID, c.BuildTypeName, c.BuildServer });
			Assert.Equal(0L, _queue.QueueEntryCount());
			// An empty queue yields null from both pop and peek rather than throwing.
			Assert.Null(_queue.PopBuildFromQueue(-1));
			Assert.Null(_queue.PeekNextBuildOnQueue(-1));
		}

		[Fact]
		public void AdminListsMovesAndRemoves()
		{
			int[] ids = Push("P1/A/s//", "P1/B/s//", "P2/A/s//");
			// An empty string for the team project or the build type means no filter on that
			// field.
			Func<string, string, int[]> list = (tp, bt) => Admin.ListQueuedBuilds(tp, bt).Select(e => e.ID).ToArray();
			Assert.Equal(new[] { ids[0], ids[1] }, list("P1", ""));
			Assert.Equal(new[] { ids[0], ids[2] }, list("", "A"));
			Assert.Equal(new[] { ids[1] }, list("P1", "B"));

			Admin.MoveBuildToEndOfQueue(ids[0]);
			Admin.MoveBuildToEndOfQueue(ids[0]);
			Assert.Equal(new[] { ids[1], ids[2], ids[0] }, list("", ""));
			Admin.MoveBuildToBeginingOfQueue(ids[2]);
			Admin.MoveBuildToBeginingOfQueue(ids[2]);
			Assert.Equal(new[] { ids[2], ids[1], ids[0] }, list("", ""));
			Admin.RemoveBuildFromQueue(ids[1]);
			Assert.Equal(new[] { ids[2], ids[0] }, list("", ""));
			// Peek follows the order the admin moves set up.
			Assert.Equal(ids[2], _queue.PeekNextBuildOnQueue(-1).ID);
		}
	}

	[Collection("Database")]
	public class DatabaseBuildTypeTests
	{
		private readonly IBuildTypeRepository _repository = new BuildTypeRepository();
		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets its own project and never
		/// sees the other's rows.
		/// </summary>
		private readonly string _project = "TP " + Guid.NewGuid().ToString("N");

		/// <summary>
		/// No build type is created explicitly. Adding a policy or trigger is enough for "Nightly"
		/// and "CI" to appear under the project.
		/// </summary>
		private void AddNightly(string project)
		{
			_repository.AddRetentionPolicyToBuildType(project, "Nightly", BuildStatus.Failed, BuildQuality.Rejected, RetentionPolicyType.Builds, 3);
			_repository.AddTriggerToBuildType(project, "Nightly", new Trigger(TriggerType.CheckinInclude, "$/TP/src",
				new List<string> { "b1", "b2" }, new Dictionary<string, string> { { "Config", "Debug" }, { "X", "1" } }));
			_repository.AddTriggerToBuildType(project, "CI", new Trigger(TriggerType.Schedule, "02:30", new List<string>(), new Dictionary<string, string>()));
		}

		/// <summary>
		/// Flattens policies, then triggers, into space-separated text: servers joined by ';',
		/// parameters as key=value joined by ';'. A null quantity becomes empty text.
		/// </summary>
		private static string Describe(BuildType buildType)
		{
			return string.Join(" ", buildType.RetentionPolicies.Values.Select(p => p.BuildStatus + "," + p.BuildQuality + "," + p.Type + "," + p.RetentionQuantity)
				.Concat(buildType.Triggers.Values.Select(t => t.Type + "," + t.Data + "," + string.Join(";", t.Servers) + "," + string.Join(";", t.Parameters.Select(p => p.Key + "=" + p.Value)))));
		}

		[Fact]
		public void CopyBuildTypeReplacesTheTargetsConfiguration()
		{
			AddNightly(_project);
			string target = _project + " copy";
			_repository.CopyBuildType(_project, "Nightly", target, "Copy");
			// Copying a second time must replace the target's policy and trigger, not duplicate
			// them, so both descriptions still match.
			_repository.CopyBuildType(_project, "Nightly", target, "Copy");
			Assert.Equal(Describe(_repository.GetTeamProject(_project).BuildTypes["Nightly"]),
				Describe(_repository.GetTeamProject(target).BuildTypes["Copy"]));
		}

		[Fact]
		public void ReadsBackUpdatesAndDeletesPoliciesAndTriggers()
		{
			AddNightly(_project);
			TeamProject project = _repository.GetTeamProject(_project);
			Assert.Equal(new[] { "CI", "Nightly" }, project.BuildTypes.Keys.OrderBy(k => k).ToArray());
			Assert.Equal("Failed,Rejected,Builds,3 CheckinInclude,$/TP/src,b1;b2,Config=Debug;X=1", Describe(project.BuildTypes["Nightly"]));
			Assert.Equal("Schedule,02:30,,", Describe(project.BuildTypes["CI"]));
			// An unknown project gives an empty set of build types, not an error.
			Assert.Empty(_repository.GetTeamProject(_project + " none").BuildTypes);

			BuildType nightly = project.BuildTypes["Nightly"];
			RetentionPolicy policy = nightly.RetentionPolicies.Values.Single();
			policy.BuildStatus = BuildStatus.Succeeded;
			policy.BuildQuality = BuildQuality.Released;
			policy.Type = RetentionPolicyType.Days;
			policy.RetentionQuantity = 10;
			_repository.UpdateRetentionPolicy(policy);
			Trigger trigger = nightly.Triggers.Values.Single();
			trigger.Type = TriggerType.CheckinExclude;
			trigger.Data = "$/TP/docs";
			trigger.Servers = new List<string> { "b3" };
			trigger.Parameters = new Dictionary<string, string>();
			_repository.UpdateTrigger(trigger);
			Assert.Equal("Succeeded,Released,Days,10 CheckinExclude,$/TP/docs,b3,", Describe(_repository.GetTeamProject(_project).BuildTypes["Nightly"]));
			// A null quantity is written back and reads back as null, which shows as the empty
			// field in "Days, ".
			policy.RetentionQuantity = null;
			_repository.UpdateRetentionPolicy(policy);
			Assert.Equal("Succeeded,Released,Days, CheckinExclude,$/TP/docs,b3,", Describe(_repository.GetTeamProject(_project).BuildTypes["Nightly"]));

			_repository.DeleteRetentionPolicy(policy.ID);
			_repository.DeleteTrigger(trigger.ID);
			// Once its only policy and trigger are gone, "Nightly" no longer appears, leaving only
			// "CI".
			Assert.Equal(new[] { "CI" }, _repository.GetTeamProject(_project).BuildTypes.Keys.ToArray());
		}
	}

	[Collection("Database")]
	public class DatabaseLogTests
	{
		[Fact]
		public void BothBuildLogsWriteAndListBuildEventsFilters()
		{
			string project = "TP " + Guid.NewGuid().ToString("N");
			// This call passes neither a URI nor a message. The count below checks both are stored
			// as NULL, not as empty strings.
			Core.Data.BuildLog.WriteEntryToLog(EventType.Checkin, project, "A", "alice");
			Core.Data.BuildLog.WriteEntryToLog(EventType.BuildCompletion, project, "A", "", "vstfs:///Build/1", "broken");
			Core.Logging.BuildLog.WriteEntryToLog("Delete", project, "B", "carol", "vstfs:///Build/2");
			Assert.Equal(1L, DatabaseFixture.Query(DatabaseFixture.Name,
				"SELECT count(*) FROM dbo.Log WHERE TeamProject = @p0 AND BuildUri IS NULL AND Message IS NULL", project));

			IBuildLogRepository log = new BuildLogRepository();
			DateTime now = DateTime.Now;
			// Lists events in a two-day window starting at from, turning each into comma-joined
			// text; null fields show as empty.
			Func<string, string, DateTime, string[]> list = (buildType, eventType, from) => log.ListBuildEvents(project, buildType, eventType, from, from.AddDays(2))
				.Select(e => string.Join(",", e.EventType, e.TeamProject == project, e.BuildType, e.TriggeredBy, e.BuildUri, e.Message)).ToArray();
			string[] all = list("", "", now.AddDays(-1));
			Assert.Equal(3, all.Length);
			// Entries come back in the order they were written.
			Assert.Equal("Checkin,True,A,alice,,", all[0]);
			Assert.Equal("BuildCompletion,True,A," + System.Security.Principal.WindowsIdentity.GetCurrent().Name + ",vstfs:///Build/1,broken", all[1]);
			Assert.Equal(new[] { "Delete,True,B,carol,vstfs:///Build/2," }, list("B", "", now.AddDays(-1)));
			Assert.Equal(new[] { all[0] }, list("", "Checkin", now.AddDays(-1)));
			// A window running from three days ago to one day ago leaves out everything written
			// just now.
			Assert.Empty(list("", "", now.AddDays(-3)));
		}
	}
}
