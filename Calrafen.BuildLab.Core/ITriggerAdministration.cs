/*
 * WCF service contract through which clients add a trigger to a team project's build type or
 * change an existing trigger.
 */
using System.ServiceModel;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core
{
    /// <summary>
    /// Administration of build type triggers.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.calrafen.example/TFSBuildManager/2007/04/Services/TriggerAdministration")]
    public interface ITriggerAdministration
    {
        /// <summary>
        /// The build type is named by the same team project and build type pair that LoadBuildType
        /// takes.
        /// </summary>
        [OperationContract]
        void AddTriggerToBuildType(string teamProject, string buildType, Trigger trigger);

        /// <summary>
        /// No build type is passed, so the trigger argument alone must identify the trigger to
        /// change.
        /// </summary>
        [OperationContract]
        void UpdateTrigger(Trigger trigger);
    }
}
