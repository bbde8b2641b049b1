/*
 * Holds one build type's settings (name, team project, workspace mapping, parameters, int-keyed
 * triggers and retention policies) and tests changesets against its triggers. Each test treats a
 * trigger's Data as a regular expression and matches it against each changed file's FullPath.
 * HasMatchingTrigger says whether any file is included and not excluded. GetAvailableBuildServers
 * collects the servers allowed by matching include triggers. GetBuildParametersForMatchingTriggers
 * merges the parameters of those triggers. None of the three changes the triggers they read.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

namespace Calrafen.BuildLab.Core.Model
{
	/// <summary>
	/// Serialized through its DataMember properties; DefaultBuildDirectory and DefaultBuildServer
	/// have no DataMember, so they are outside the contract and come back null after
	/// DataContractSerializer deserialization.
	/// </summary>
	[DataContract]
	public class BuildType
	{
		List<BuildParameter> _parameters = new List<BuildParameter>();
		Dictionary<int, Trigger> _triggers = new Dictionary<int, Trigger>();
		Dictionary<int, RetentionPolicy> _retentionPolicies = new Dictionary<int, RetentionPolicy>();
		WorkspaceMapping _workspaceMapping = new WorkspaceMapping();

		string _buildTypeName;
		string _teamProjectName;
		string _defaultBuildDirectory;
		string _defaultBuildServer;

		[DataMember]
		public string Name
		{
			get { return _buildTypeName; }
			set { _buildTypeName = value; }
		}

		[DataMember]
		public WorkspaceMapping WorkspaceMapping
		{
			get { return _workspaceMapping; }
			set { _workspaceMapping = value; }
		}


		public string DefaultBuildDirectory
		{
			get { return _defaultBuildDirectory; }
			set { _defaultBuildDirectory = value; }
		}

		public string DefaultBuildServer
		{
			get { return _defaultBuildServer; }
			set { _defaultBuildServer = value; }
		}

		[DataMember]
		public string TeamProjectName
		{
			get { return _teamProjectName; }
			set { _teamProjectName = value; }
		}

		[DataMember]
		public List<BuildParameter> Parameters
		{
			get { return _parameters; }
			set { _parameters = value; }
		}

		[DataMember]
		public Dictionary<int, Trigger> Triggers
		{
			get { return _triggers; }
			set { _triggers = value; }
		}

		[DataMember]
		public Dictionary<int, RetentionPolicy> RetentionPolicies
		{
			get { return _retentionPolicies; }
			set { _retentionPolicies = value; }
		}

		/// <summary>
		/// Sets only the project and the name; the collections start empty and the workspace
		/// mapping starts as a new WorkspaceMapping, both from the field initializers.
		/// </summary>
		public BuildType(string teamProjectName, string buildTypeName)
		{
			this.TeamProjectName = teamProjectName;
			this.Name = buildTypeName;
		}

        public bool HasMatchingTrigger(Changeset cs)
        {
            // Counts the files that pass, and any count above zero returns true, so an empty
            // changeset, or one whose every file is excluded, returns false.
            int includeMatches = 0;

            //for each changed file...
            foreach (VersionedItem vItem in cs.VersionedItems)
            {
                // The flags are reset for each file. Example: with include "/src/" and exclude
                // "\.txt$", "$/P/src/a.txt" sets both flags and is not counted, while
                // "$/P/src/a.cs" sets only included and makes the method return true.
                bool included = false;
                bool excluded = false;
                //for each trigger on this build type...
                foreach (Trigger t in this.Triggers.Values)
                {
                    // Schedule triggers take no part in checkin matching; the Data of every other
                    // trigger is an unanchored pattern, so it matches anywhere in FullPath.
                    if (t.Type != TriggerType.Schedule)
                    {
                        if (Regex.IsMatch(vItem.FullPath, t.Data))
                        {
                            if (t.Type == TriggerType.CheckinInclude)
                            {
                                included = true;
                            }
                            else if (t.Type == TriggerType.CheckinExclude)
                            {
                                excluded = true;
                            }
                        }
                    }
                }
                // Counted per file: a file counts as included only when no exclude matches it.
                if (included && !excluded)
                    includeMatches++;
            }

            // If a file matches an include and no exclude
            if (includeMatches > 0)
            {
                return true;
            }

            return false;
        }

        public List<string> GetAvailableBuildServers(List<Changeset> changesets)
        {
            // Returns the default server plus the servers of every include trigger that matches
            // some file in any of the given changesets, each name once.
            List<string> availableBuildServers = new List<string>();

            // Find any matching triggers
            Dictionary<int, Trigger> matchingTriggers = new Dictionary<int, Trigger>();

            // Used as a set, with the server name as both key and value, so a server listed twice
            // is kept once.
            Dictionary<string, string> availableServers = new Dictionary<string, string>();

            foreach (Changeset cs in changesets)
            {
                //for each changed file...
                foreach (VersionedItem vItem in cs.VersionedItems)
                {
                    //for each trigger on this build type...
                    foreach (Trigger t in this.Triggers.Values)
                    {
                        if (t.Type != TriggerType.Schedule)
                        {
                            // Check that the vItem is included..
                            if (Regex.IsMatch(vItem.FullPath, t.Data)
                                && t.Type == TriggerType.CheckinInclude)
                            {
                                // ...and add only unique matching triggers
                                if (!matchingTriggers.ContainsKey(t.ID))
                                    matchingTriggers.Add(t.ID, t);
                            }
                        }
                    }
                }
            }

            // Add build types default buld server
            // to available servers if not exists
            if (!availableServers.ContainsKey(this.DefaultBuildServer))
                availableServers.Add(this.DefaultBuildServer, this.DefaultBuildServer);

            // Add matching triggers build servers
            // to available servers if not exists
            foreach (Trigger t in matchingTriggers.Values)
            {
                // Example: default "B1", with matching triggers listing "B1","B2" and "B2","B3",
                // gives B1, B2 and B3, each once.
                foreach (string s in t.Servers)
                {
                    if (!availableServers.ContainsKey(s))
                        availableServers.Add(s, s);
                }
            }

            foreach (string s in availableServers.Values)
                availableBuildServers.Add(s);

            return availableBuildServers;
        }

        /// <summary>
        /// Starts with ChangesetID set to the changeset's id, then merges in the Parameters of each
        /// CheckinInclude trigger whose pattern matches at least one file. A later trigger wins on
        /// a shared key: if two matching triggers set "Config" to "Debug" and "Release", the value
        /// from the trigger enumerated later stays. A trigger parameter named ChangesetID replaces
        /// the id.
        /// </summary>
        public Dictionary<string, string> GetBuildParametersForMatchingTriggers(Changeset cs)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("ChangesetID", cs.Id.ToString());

            //for each trigger on this build type...
            foreach (Trigger t in this.Triggers.Values)
            {
                if (t.Type == TriggerType.CheckinInclude)
                {
                    //for each changed file (assuming typical 1:1 ratio)...
                    foreach (VersionedItem vItem in cs.VersionedItems)
                    {
                        if (Regex.IsMatch(vItem.FullPath, t.Data))
                        {
                            //use keys in dictionary to preserve uniqueness...
                            foreach (string key in t.Parameters.Keys)
                            {
                                //update or add key value pair, as required...
                                if (param.ContainsKey(key))
                                {
                                    param[key] = t.Parameters[key];
                                }
                                else
                                {
                                    param.Add(key, t.Parameters[key]);
                                }
                            }
                            // This ends only the file loop, so the outer loop goes on to the next
                            // trigger.
                            break; //don't add the same trigger more than once...
                        }
                    }
                }
            }

            return param;
        }
	}
}
