using System.Collections.Generic;
using System.ServiceModel;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core
{
    /// <summary>
    /// Information about started builds.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.calrafen.example/TFSBuildManager/2007/04/Services/BuildRepositoryManagement")]
    public interface IBuildRepositoryManagement
    {
        /// <summary>
        /// The build parameters that the triggering queue entry overrode for this build.
        /// </summary>
        [OperationContract]
        Dictionary<string, string> GetOverriddenParameters(string buildUri);

        /// <summary>
        /// The newest build of a build type; an empty quality means any quality.
        /// </summary>
        [OperationContract]
        TeamBuild GetLatestBuild(string teamProject, string buildType, string quality);
    }
}
