/*
 * Contract for reading logged build events, filtered by project, build type, event type and time
 * range.
 */
using System;
using System.Collections.Generic;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core.Data
{
	public interface IBuildLogRepository
	{
		List<LogEntry> ListBuildEvents(string teamProject, string buildType, string eventType, DateTime startDTM, DateTime endDTM);
	}
}
