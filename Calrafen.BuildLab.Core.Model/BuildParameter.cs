using System.Runtime.Serialization;

namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// One property of a build type's build script and its value.
    /// </summary>
    [DataContract]
    public class BuildParameter
    {
        private string _name;
        private string _value;

        public BuildParameter(string name, string value)
        {
            _name = name;
            _value = value;
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
