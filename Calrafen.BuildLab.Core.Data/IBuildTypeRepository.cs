/*
 * Contract that BuildTypeRepository implements: load a team project's build types, copy a build
 * type, and add, update or delete retention policies and triggers. The add methods take project
 * and build type names; the update and delete methods find rows by ID.
 */
using System.Data.SqlClient;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core.Data
{
	public interface IBuildTypeRepository
	{
		TeamProject GetTeamProject(string teamProjectName);
		void CopyBuildType(string sourceTeamProjectName,string sourceBuildTypeName, string targetTeamProjectName, string targetBuildTypeName);
		void AddRetentionPolicyToBuildType(string teamProject, string buildType, BuildStatus buildStatus, BuildQuality buildQuality, RetentionPolicyType type, int quantity);
		void UpdateRetentionPolicy(RetentionPolicy policy);
		void DeleteRetentionPolicy(int id);
		void AddTriggerToBuildType(string teamProject, string buildType, Trigger trigger);
		void UpdateTrigger(Trigger trigger);
		void DeleteTrigger(int id);
	}
}
