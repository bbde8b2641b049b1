/*
 * Holds a team project's stored build types keyed by name; GetBuildTypes looks each build type
 * folder name up in BuildTypes and makes a new BuildType for any name it doesn't find.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// A team project and its build types keyed by name.
    /// </summary>
    [DataContract]
    public class TeamProject
    {
        private string _name;
        /// <summary>
        /// Starts empty, so lookups on a project with nothing stored simply miss.
        /// </summary>
        private Dictionary<string, BuildType> _buildTypes = new Dictionary<string, BuildType>();

        public TeamProject(string name)
        {
            _name = name;
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public Dictionary<string, BuildType> BuildTypes
        {
            get { return _buildTypes; }
            set { _buildTypes = value; }
        }
    }
}
