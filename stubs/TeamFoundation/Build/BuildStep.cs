// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
using System;

namespace Microsoft.TeamFoundation.Build.Proxy
{
    /// <summary>
    /// One step of a build. A step that has not finished has status Unknown.
    /// </summary>
    public class BuildStep
    {
        private string _name;
        private string _description;
        private DateTime _finishTime;
        private BuildStepStatus _status = BuildStepStatus.Unknown;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public DateTime FinishTime
        {
            get { return _finishTime; }
            set { _finishTime = value; }
        }

        public BuildStepStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }
    }
}
