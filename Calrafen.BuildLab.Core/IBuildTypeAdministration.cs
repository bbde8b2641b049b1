using System.Collections.Generic;
using System.ServiceModel;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core
{
    /// <summary>
    /// Reads the build types of the team projects.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.calrafen.example/TFSBuildManager/2007/04/Services/BuildTypeAdministration")]
    public interface IBuildTypeAdministration
    {
        /// <summary>
        /// Lists the build types of a team project; an empty name lists those of every team
        /// project.
        /// </summary>
        [OperationContract]
        List<BuildType> ListBuildTypes(string teamProject);

        /// <summary>
        /// Loads one build type with its parameters, triggers and retention policies.
        /// </summary>
        [OperationContract]
        BuildType LoadBuildType(string teamProject, string buildType);
    }
}
