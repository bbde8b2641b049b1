/*
 * Applies one retention rule to builds. Builds are picked by status and quality, ordered by finish
 * time, and the oldest are deleted past a count or an age. EnforceRetentionPolicy filters and
 * sorts, then hands the list to EnforceNumberOfBuildsPolicy or EnforceNumberOfDaysPolicy according
 * to Type. Deletion goes through a delegate from the caller; when the
 * RetentionPoliciesOnlyCleanupDropLocation app setting is true, only the drop folder is removed
 * from disk. Deletions and failures are reported through the caller's log delegate under the
 * parent's team project.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using Calrafen.BuildLab.Core.Model;
using Microsoft.TeamFoundation.Build.Proxy;
using System.Runtime.Serialization;

namespace Calrafen.BuildLab.Core.Model
{
    [DataContract]
    public class RetentionPolicy
    {
        public bool OnlyCleanDropLocation
        {
            // Read from configuration on every access, including once per build during filtering
            // and deletion. A missing or empty setting means false; a value that bool.Parse
            // rejects throws FormatException.
            get 
            {
                string cleanString = ConfigurationManager.AppSettings["RetentionPoliciesOnlyCleanupDropLocation"];

                if (string.IsNullOrEmpty(cleanString))
                    cleanString = "false";
                
                return bool.Parse(cleanString);
            }
        }

        /// <summary>
        /// Returns whether the build was deleted, with the reason in failureMessage when it was
        /// not; the enforce methods log that reason when the call returns false.
        /// </summary>
        public delegate bool DeleteBuildDelegate(string buildUri, out string failureMessage);
        public delegate void WriteLogEntryDelegate(
			EventType	eventType, 
			string		teamProjectName, 
			string		buildTypeName, 
			string		triggeredBy, 
			string		buildUri, 
			string		message);

       // Member variables
        private BuildType _parent;
        private int _id;
        private BuildStatus _buildStatus = BuildStatus.Any; // Default to any
        private BuildQuality _buildQuality = BuildQuality.Any; // Default to any
        private RetentionPolicyType _retentionType;
        /// <summary>
        /// Null turns off deletion in both policies: the Builds loop's lifted comparison Count &gt;
        /// null is false, and the Days loop checks HasValue.
        /// </summary>
        private int? _retentionQuantity;


        /// <summary>
        /// Set only by the constructor and not a data member; both enforce methods read its
        /// TeamProjectName for every log entry.
        /// </summary>
        public BuildType Parent
        {
            get { return _parent; }
        }

        [DataMember]
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        [DataMember]
        public BuildStatus BuildStatus
        {
            get { return _buildStatus; }
            set { _buildStatus = value; }
        }

        [DataMember]
        public BuildQuality BuildQuality
        {
            get { return _buildQuality; }
            set { _buildQuality = value; }
        }

        [DataMember]
        public RetentionPolicyType Type
        {
            get { return _retentionType; }
            set { _retentionType = value; }
        }

        [DataMember]
        public int? RetentionQuantity
        {
            get { return _retentionQuantity; }
            set { _retentionQuantity = value; }
        }

		public RetentionPolicy(BuildType parent, int id, BuildStatus buildStatus, BuildQuality buildQuality, RetentionPolicyType retentionType, int? retentionQuantity)
        {
            _parent = parent;
            _id = id;

            _buildStatus = buildStatus;
            _buildQuality = buildQuality;
            
            _retentionType = retentionType;
            _retentionQuantity = retentionQuantity;
        }

        /// <summary>
        /// With OnlyCleanDropLocation on, only builds whose drop folder still exists enter the
        /// list, so the Builds policy counts only those. Types other than Builds and Days do
        /// nothing. The comparer never returns 0, so no key lookup can find an entry, and the list
        /// is only read and trimmed at index 0.
        /// </summary>
        public void EnforceRetentionPolicy(List<TeamBuild> builds, DeleteBuildDelegate buildDeleteFunction, WriteLogEntryDelegate writeLogFunction)
        {
            // Create sorted list of documents
            // Sorted by "FinishTime", oldest first; the comparer never calls two times equal, so
            // builds with the same finish time are all kept, in the order they come.
            SortedList<DateTime, TeamBuild> result = new SortedList<DateTime, TeamBuild>(Comparer<DateTime>.Create((a, b) => a > b ? 1 : -1));

            // traverse builds for user defined status and quality
            foreach (TeamBuild build in builds)
            {
                // A policy status of Any matches every build, and any other status must be equal;
                // quality is tested the same way.
                if (build.Status == this.BuildStatus || this.BuildStatus == BuildStatus.Any)
                {
                    if (build.Quality == this.BuildQuality || this.BuildQuality == BuildQuality.Any)
                    {
                        if (this.OnlyCleanDropLocation)
                        {
                            // Only add if dir exists for drop locs
                            if (System.IO.Directory.Exists(build.DropLocation))
                            {
                                result.Add(build.FinishTime, build);
                            }
                        }
                        else
                        {
                            result.Add(build.FinishTime, build);
                        }

                    }
                }
            }

            // If we have builds to handle
            if (result.Count > 0)
            {
                // switch policy type
                switch (this.Type)
                {
                    case RetentionPolicyType.Builds:
                        this.EnforceNumberOfBuildsPolicy(result, buildDeleteFunction, writeLogFunction);
                        break;

                    case RetentionPolicyType.Days:
                        this.EnforceNumberOfDaysPolicy(result, buildDeleteFunction, writeLogFunction);
                        break;
                }
            }
        }

        /// <summary>
        /// The cutoff is now minus RetentionQuantity days, and builds are handled from the oldest
        /// while their finish time is before it. Example: with 7 days, builds that finished 9 and 8
        /// days ago are handled, and one that finished 5 days ago ends the loop, because every
        /// later build is newer.
        /// </summary>
        private void EnforceNumberOfDaysPolicy(SortedList<DateTime, TeamBuild> result, DeleteBuildDelegate buildDeleteFunction, WriteLogEntryDelegate writeLogFunction)
        {
            // Calculate the date
            DateTime timelimit = DateTime.Now;
            string failureMessage = "";

            // While we have builds and the first (oldest) is older than the policy; with a null
            // quantity nothing is deleted, as in EnforceNumberOfBuildsPolicy.
            while (result.Count > 0 && this.RetentionQuantity.HasValue && result.Keys[0] < timelimit.AddDays(-(double)this.RetentionQuantity))
            {
                try
                {
                    // In this mode the drop folder is deleted recursively and the build record is
                    // left. A folder gone since filtering is skipped with no log entry.
                    if (this.OnlyCleanDropLocation)
                    {
                        if (System.IO.Directory.Exists(result.Values[0].DropLocation))
                        {
                            System.IO.Directory.Delete(result.Values[0].DropLocation,true);
							writeLogFunction(EventType.Delete, this.Parent.TeamProjectName, result.Values[0].BuildType, "", result.Values[0].BuildUri, "");
						}
                    }
                    else
                    {
                        // Delete the build; a failed delete is logged with its message
                        bool deleted = buildDeleteFunction(result.Values[0].BuildUri, out failureMessage);
						writeLogFunction(EventType.Delete, this.Parent.TeamProjectName, result.Values[0].BuildType, "", result.Values[0].BuildUri, deleted ? "" : "EnforceNumberOfDaysPolicy failed due to: " + failureMessage);
                    }
                }
                catch (Exception e)
                {
					writeLogFunction(EventType.Delete, this.Parent.TeamProjectName, result.Values[0].BuildType, "", result.Values[0].BuildUri, "EnforceNumberOfDaysPolicy failed due to: " + e.ToString() );
                }
                finally
                {
                    // Removing the head whatever happened keeps the loop moving; without it, a
                    // failing build would be retried forever.
                    result.RemoveAt(0);
                }
            }

        }

        /// <summary>
        /// Deletes from the oldest until RetentionQuantity builds remain. Example: a quantity of 3
        /// with five listed builds removes the two oldest; a quantity of 0 removes them all.
        /// </summary>
        private void EnforceNumberOfBuildsPolicy(SortedList<DateTime, TeamBuild> result, DeleteBuildDelegate buildDeleteFunction, WriteLogEntryDelegate writeLogFunction)
        {
            string failureMessage = "";

            while (result.Count > this.RetentionQuantity)
            {
                try
                {
                    if (this.OnlyCleanDropLocation)
                    {
                        if (System.IO.Directory.Exists(result.Values[0].DropLocation))
                        {
                            System.IO.Directory.Delete(result.Values[0].DropLocation, true);
							writeLogFunction(EventType.Delete, this.Parent.TeamProjectName, result.Values[0].BuildType, "", result.Values[0].BuildUri, "");
						}
                    }
                    else
                    {
                        // Delete the build; a failed delete is logged with its message
                        bool deleted = buildDeleteFunction(result.Values[0].BuildUri, out failureMessage);
						writeLogFunction(EventType.Delete, this.Parent.TeamProjectName, result.Values[0].BuildType, "", result.Values[0].BuildUri, deleted ? "" : "EnforceNumberOfBuildsPolicy failed due to: " + failureMessage);
                    }
                }
                catch (Exception e)
                {
					writeLogFunction(EventType.Delete, this.Parent.TeamProjectName, result.Values[0].BuildType, "", result.Values[0].BuildUri, "EnforceNumberOfBuildsPolicy failed due to: " + e.ToString());
                }
                finally
                {
                    // As in the days policy, the head is removed even after an exception, so each
                    // build is tried once.
                    result.RemoveAt(0);
                }
            }
        }

    }
}
