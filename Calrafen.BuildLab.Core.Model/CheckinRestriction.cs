using System;
using System.Runtime.Serialization;

namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// Data contract for a check-in rule; only members marked DataMember are serialized. The id
    /// crosses the wire on its field, so a deserialized instance keeps the id it was read with.
    /// </summary>
    [DataContract]
    public class CheckinRestriction
    {
        private string _path;
        private string _name;
        private string _type;
        private string _comment;
        private bool _breakOnFirstViolation;

        /// <summary>
        /// -1 marks a restriction with no numeric identity; the five-argument constructor leaves it
        /// at this value.
        /// </summary>
        [DataMember(Name = "Identity")]
        private int _id = -1;

        public CheckinRestriction(string path, string name, string type, string comment, bool breakOnFirst) 
        {
            _path = path;
            _name = name;
            _type = type;
            _comment = comment;
            _breakOnFirstViolation = breakOnFirst;
        }

        public CheckinRestriction(int id, string path, string name, string type, string comment, bool breakOnFirst)
        {
            _id =  id;
            _path = path;
            _name = name;
            _type = type;
            _comment = comment;
            _breakOnFirstViolation = breakOnFirst;
        }
        

        /// <summary>
        /// Read-only; the id is set through the six-argument constructor, or carried over the wire
        /// by the _id field.
        /// </summary>
        public int Identity
        {
            get { return _id; }                        
        }

        [DataMember]
        public string Path 
        {
            get { return _path; }
            set { _path = value; }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }


        [DataMember]
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        [DataMember]
        public bool BreakOnFirstViolation
        {
            get { return _breakOnFirstViolation; }
            set { _breakOnFirstViolation = value; }
        }
    }
}
