using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// The server paths a build type maps into its workspace.
    /// </summary>
    [DataContract]
    public class WorkspaceMapping
    {
        private List<string> _mappedPaths = new List<string>();

        public WorkspaceMapping()
        { }

        /// <summary>
        /// Takes the server item of every mapping of type "Map"; cloaked paths are left out.
        /// </summary>
        public WorkspaceMapping(SerializedWorkspace workspace)
        {
            if (workspace.Mappings != null)
            {
                foreach (InternalMapping mapping in workspace.Mappings)
                {
                    if (mapping.Type == "Map")
                        _mappedPaths.Add(mapping.ServerItem);
                }
            }
        }

        [DataMember]
        public List<string> MappedPaths
        {
            get { return _mappedPaths; }
            set { _mappedPaths = value; }
        }
    }
}
