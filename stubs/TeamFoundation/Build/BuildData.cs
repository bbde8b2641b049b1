// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
using System;

namespace Microsoft.TeamFoundation.Build.Proxy
{
    /// <summary>
    /// One build as the server records it; builds/&lt;n&gt;.xml holds its XmlSerializer form.
    /// </summary>
    public class BuildData
    {
        /// <summary>
        /// Plain fields behind read-write properties with no checks, which BuildRecords writes and
        /// reads with XmlSerializer. BuildController fills in the request and start time,
        /// BuildRecords.Create adds BuildUri and BuildNumber from the record number, and BuildStore
        /// reads the record back to append or update Steps. Steps starts as an empty array rather
        /// than null.
        /// </summary>
        private string _buildUri;
        private string _buildNumber;
        private string _teamProject;
        private string _buildType;
        private string _buildMachine;
        private int _buildStatusId;
        private string _buildQuality;
        private DateTime _startTime;
        private DateTime _finishTime;
        private string _requestedBy;
        private string _dropLocation;
        private string _logLocation;
        private string _lastChangedBy;
        private DateTime _lastChangedOn;
        private BuildStep[] _steps = new BuildStep[0];

        public string BuildUri
        {
            get { return _buildUri; }
            set { _buildUri = value; }
        }

        public string BuildNumber
        {
            get { return _buildNumber; }
            set { _buildNumber = value; }
        }

        public string TeamProject
        {
            get { return _teamProject; }
            set { _teamProject = value; }
        }

        public string BuildType
        {
            get { return _buildType; }
            set { _buildType = value; }
        }

        public string BuildMachine
        {
            get { return _buildMachine; }
            set { _buildMachine = value; }
        }

        /// <summary>
        /// 0 any, 1 in progress, 2 succeeded, 3 failed, 4 stopped (the model casts it to its
        /// BuildStatus). A build started by BuildController gets 1, in progress.
        /// </summary>
        public int BuildStatusId
        {
            get { return _buildStatusId; }
            set { _buildStatusId = value; }
        }

        public string BuildQuality
        {
            get { return _buildQuality; }
            set { _buildQuality = value; }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public DateTime FinishTime
        {
            get { return _finishTime; }
            set { _finishTime = value; }
        }

        public string RequestedBy
        {
            get { return _requestedBy; }
            set { _requestedBy = value; }
        }

        public string DropLocation
        {
            get { return _dropLocation; }
            set { _dropLocation = value; }
        }

        public string LogLocation
        {
            get { return _logLocation; }
            set { _logLocation = value; }
        }

        public string LastChangedBy
        {
            get { return _lastChangedBy; }
            set { _lastChangedBy = value; }
        }

        public DateTime LastChangedOn
        {
            get { return _lastChangedOn; }
            set { _lastChangedOn = value; }
        }

        public BuildStep[] Steps
        {
            get { return _steps; }
            set { _steps = value; }
        }
    }
}
