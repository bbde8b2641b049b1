using System.Collections.Generic;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core.Data
{
    #region CheckinRestriction

    /// <summary>
    /// Defines the interface for manipulating CheckinRestriction data
    /// </summary>
    public interface IRestrictionPaths
    {
        /// <summary>
        /// Gets all records for RestrictedPaths
        /// </summary>
        List<CheckinRestriction> GetAll();
        /// <summary>
        /// Inserts the specified CheckinRestriction into the RestrictedPaths table
        /// </summary>
        void Insert(CheckinRestriction cr);
        
        /// <summary>
        /// Deletes the row with the specified id from RestrictedPaths
        /// </summary>
        void Delete(int id);

        /// <summary>
        /// Updates the specified CheckinRestriction in the RestrictedPaths table
        /// </summary>
        void Update(CheckinRestriction cr);

        
    }

    #endregion
}
