using System.Collections.Generic;
using System.ServiceModel;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core
{
    /// <summary>
    /// Administration for restricted check-ins.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.calrafen.example/TFSBuildManager/2007/04/Services/RestrictedPathsAdministration")]
    public interface IRestrictedPathsAdministration
    {

        /// <summary>
        /// Gets the restrictions.
        /// </summary>
        [OperationContract]
        List<CheckinRestriction> GetRestrictions();

        /// <summary>
        /// Inserts the restriction.
        /// </summary>
        /// <param name="cr">The cr.</param>
        [OperationContract]
        void InsertRestriction(CheckinRestriction cr);

        /// <summary>
        /// Updates the restriction.
        /// </summary>
        /// <param name="cr">The cr.</param>
        [OperationContract]
        void UpdateRestriction(CheckinRestriction cr);

        /// <summary>
        /// Deletes the restriction.
        /// </summary>
        /// <param name="id">The id.</param>
        [OperationContract]
        void DeleteRestriction(int id);

    }   
}
