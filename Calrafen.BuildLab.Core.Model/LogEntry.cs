/*
 * Holds one logged event for a build type as a data contract: when it happened, its kind, the team
 * project, who triggered it, the build URI and a message. All seven properties are serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Calrafen.BuildLab.Core.Model
{
    [DataContract]
    public class LogEntry
    {
        string _teamProject = string.Empty;
        string _buildType = string.Empty;
        DateTime _eventTime = DateTime.MinValue;
        string _eventType = string.Empty;
        string _triggeredBy = string.Empty;
        string _buildUri = string.Empty;
        string _message = string.Empty;

		// Used when creating new entry
		public LogEntry(DateTime eventTime, string eventType, string teamProject, string buildType, string triggeredBy, string buildUri, string message)
		{
			// Every field is assigned from an argument, so a null argument stays null instead of
			// taking the empty-string initializer.
			_eventTime = eventTime;
			_eventType = eventType;
			_teamProject = teamProject;
            _buildType = buildType;
			_triggeredBy = triggeredBy;
			_buildUri = buildUri;
            _message = message;
        }


        /// <summary>
        /// This is a free-form string, unlike the EventType enum that RetentionPolicy's log
        /// delegate takes.
        /// </summary>
        [DataMember]
        public DateTime EventTime
        {
            get { return _eventTime; }
            set { _eventTime = value; }
        }

        [DataMember]
        public string EventType
        {
            get { return _eventType; }
            set { _eventType = value; }
        }

        [DataMember]
        public string TeamProject
        {
            get { return _teamProject; }
            set { _teamProject = value; }
        }

		[DataMember]
		public string BuildType
		{
			get { return _buildType; }
			set { _buildType = value; }
		}

        [DataMember]
        public string TriggeredBy
        {
            get { return _triggeredBy; }
            set { _triggeredBy = value; }
        }

        [DataMember]
        public string BuildUri
        {
            get { return _buildUri; }
            set { _buildUri = value; }
        }

        [DataMember]
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
    }
}
