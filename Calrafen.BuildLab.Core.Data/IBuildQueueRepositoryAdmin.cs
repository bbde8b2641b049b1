/*
 * Admin contract for the queue: list entries for one project and build type, then move an entry to
 * either end or remove it, by int id.
 */
using System.Collections.Generic;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core.Data
{
	public interface IBuildQueueRepositoryAdmin
	{
		List<QueueEntry> ListQueuedBuilds(string teamProject, string buildType);
		void MoveBuildToBeginingOfQueue(int id);
		void MoveBuildToEndOfQueue(int id);
		void RemoveBuildFromQueue(int id);
	}
}
