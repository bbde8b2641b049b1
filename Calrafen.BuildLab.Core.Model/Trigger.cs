/*
 * Describes a trigger of a build type and travels over the trigger administration service as a
 * data contract. The first constructor sets Parent and ID for a stored trigger; the second leaves
 * Parent null and ID 0. For Schedule triggers, QueueScheduledBuilds parses Data with
 * TimeSpan.Parse, so "18:30" fires on the first poll at or after 18:30, and it keys its once-a-day
 * record on ID.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// A trigger on a build type: Data is a path pattern for check-in triggers and a time of day
    /// ("HH:mm") for schedule triggers.
    /// </summary>
    [DataContract]
    public class Trigger
    {
        /// <summary>
        /// Not a DataMember, so a trigger received through a service has a null Parent.
        /// </summary>
        private BuildType _parent;
        private int _id;
        private TriggerType _type;
        private string _data;
        /// <summary>
        /// Both collections start empty, but each constructor replaces them with whatever is passed
        /// in, null included.
        /// </summary>
        private List<string> _servers = new List<string>();
        private Dictionary<string, string> _parameters = new Dictionary<string, string>();

        // Used when loading a stored trigger
        public Trigger(BuildType parent, int id, TriggerType type, string data, List<string> servers, Dictionary<string, string> parameters)
        {
            _parent = parent;
            _id = id;
            _type = type;
            _data = data;
            _servers = servers;
            _parameters = parameters;
        }

        // Used when creating a new trigger
        public Trigger(TriggerType type, string data, List<string> servers, Dictionary<string, string> parameters)
        {
            _type = type;
            _data = data;
            _servers = servers;
            _parameters = parameters;
        }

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
        public TriggerType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        [DataMember]
        public string Data
        {
            get { return _data; }
            set { _data = value; }
        }

        [DataMember]
        public List<string> Servers
        {
            get { return _servers; }
            set { _servers = value; }
        }

        [DataMember]
        public Dictionary<string, string> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }
    }
}
