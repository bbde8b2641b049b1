/*
 * Wraps a Team Build BuildData record as a serializable build model that retention policies filter
 * and delete. The constructor copies the number, type, URI, machine, times, requester, status and
 * quality into fields that setters can later change. DropLocation, LastChangedBy, LastChangedOn
 * and LogLocation read through to the kept BuildData instead.
 */
using System;
using Microsoft.TeamFoundation.Build.Proxy;
using System.Runtime.Serialization;

namespace Calrafen.BuildLab.Core.Model
{
    [DataContract]
    public class TeamBuild
    {
        /// <summary>
        /// Kept so that DropLocation, LastChangedBy, LastChangedOn and LogLocation are read live
        /// from it; a data member, so that they are read from it after deserialization too.
        /// </summary>
        [DataMember]
        private BuildData _buildData;

        private string _buildNumber;
        private string _buildType;
        private string _buildUri;
        private string _buildMachine;
        private BuildStatus _buildStatus;
        private BuildQuality _buildQuality;
        private string _requestedBy;
        private DateTime _started;
        private DateTime _finnished;

        /// <summary>
        /// A null buildData throws NullReferenceException on the first read. The copied fields are
        /// a snapshot, so later changes to buildData reach only the read-through properties.
        /// </summary>
        public TeamBuild(BuildData buildData)
        {
            _buildData = buildData;

            _buildNumber = _buildData.BuildNumber;
            _buildType = _buildData.BuildType;
            _buildUri = _buildData.BuildUri;
            _buildMachine = _buildData.BuildMachine;

            _finnished = _buildData.FinishTime;
            _started = _buildData.StartTime;
            _requestedBy = _buildData.RequestedBy;

            // The cast does no range check, so an id with no named BuildStatus member still
            // becomes a value. The quality text goes through EnumConverter, which turns unknown
            // text into Any.
            _buildStatus = (BuildStatus)_buildData.BuildStatusId;
            _buildQuality = EnumConverter.ConvertToBuildQuality(_buildData.BuildQuality);
        }

        [DataMember]
        public string BuildUri
        {
            get { return _buildUri; }
            set { _buildUri = value; }
        }

        [DataMember]
        public string BuildMachine
        {
            get { return _buildMachine; }
            set { _buildMachine = value; }
        }


        [DataMember]
        public string BuildNumber
        {
            get { return _buildNumber; }
            set { _buildNumber = value; }
        }

        [DataMember]
        public string BuildType
        {
            get { return _buildType; }
            set
            {
                _buildType = value;
            }
        }

        /// <summary>
        /// It has no setter and no DataMember, so its value comes only from the kept BuildData.
        /// </summary>
        public string DropLocation
        {
            get { return _buildData.DropLocation; }
        }

        /// <summary>
        /// RetentionPolicy sorts on this value and compares it with the age cutoff, so setting it
        /// changes which builds a policy removes first.
        /// </summary>
        [DataMember]
        public DateTime FinishTime
        {
            get { return _finnished; }
            set { _finnished = value; }
        }

        [DataMember]
        public DateTime StartTime
        {
            get { return _started; }
            set { _started = value; }
        }

        [DataMember]
        public string RequestedBy
        {
            get { return _requestedBy; }
            set { _requestedBy = value; }
        }

        public string LastChangedBy
        {
            get { return _buildData.LastChangedBy; }
        }

        public DateTime LastChangedOn
        {
            get { return _buildData.LastChangedOn; }
        }

        public string LogLocation
        {
            get { return _buildData.LogLocation; }
        }

        [DataMember]
        public BuildStatus Status
        {
            get { return _buildStatus; }
            set { _buildStatus = value; }
        }


        [DataMember]
        public BuildQuality Quality
        {
            get { return _buildQuality; }
            set { _buildQuality = value; }
        }




    }
}
