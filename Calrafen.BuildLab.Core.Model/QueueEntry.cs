/*
 * Carries one queued build request between the queue repository and BuildManager as a data
 * contract, with each field exposed as a DataMember property. BuildManager.QueueBuild creates
 * entries with ID -1 and BuildServer as the available servers joined with ';', then pushes them.
 * Poll reads entries back one at a time with PeekNextBuildOnQueue and hands each to
 * StartQueuedBuild, which keeps OverriddenBuildParameters under the started build's uri.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// A build request waiting in the queue. BuildServer holds the servers to try, separated by
    /// ';'; an entry read back from the queue holds the server of its current attempt.
    /// </summary>
    [DataContract]
    public class QueueEntry
    {
        /// <summary>
        /// A new entry carries -1; an entry read back carries the ID that PopBuildFromQueue and
        /// IncrementBuildDeliveryAttempts are given.
        /// </summary>
        private int _id;
        private string _teamProjectName;
        private string _buildTypeName;
        private string _buildServer;
        private string _triggeringUser;
        /// <summary>
        /// Null for builds queued by a schedule trigger; the changeset's Id for builds queued by a
        /// check-in.
        /// </summary>
        private int? _triggeringChangesetID;
        /// <summary>
        /// Returned later by GetOverriddenParameters for the build's uri; schedule-queued entries
        /// carry an empty dictionary here.
        /// </summary>
        private Dictionary<string, string> _overriddenBuildParameters;

        public QueueEntry(int id, string teamProjectName, string buildTypeName, string buildServer, string triggeringUser, int? triggeringChangesetID, Dictionary<string, string> overriddenBuildParameters)
        {
            _id = id;
            _teamProjectName = teamProjectName;
            _buildTypeName = buildTypeName;
            _buildServer = buildServer;
            _triggeringUser = triggeringUser;
            _triggeringChangesetID = triggeringChangesetID;
            _overriddenBuildParameters = overriddenBuildParameters;
        }

        [DataMember]
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        [DataMember]
        public string TeamProjectName
        {
            get { return _teamProjectName; }
            set { _teamProjectName = value; }
        }

        [DataMember]
        public string BuildTypeName
        {
            get { return _buildTypeName; }
            set { _buildTypeName = value; }
        }

        [DataMember]
        public string BuildServer
        {
            get { return _buildServer; }
            set { _buildServer = value; }
        }

        [DataMember]
        public string TriggeringUser
        {
            get { return _triggeringUser; }
            set { _triggeringUser = value; }
        }

        [DataMember]
        public int? TriggeringChangesetID
        {
            get { return _triggeringChangesetID; }
            set { _triggeringChangesetID = value; }
        }

        [DataMember]
        public Dictionary<string, string> OverriddenBuildParameters
        {
            get { return _overriddenBuildParameters; }
            set { _overriddenBuildParameters = value; }
        }
    }
}
