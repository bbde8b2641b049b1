using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core.Data
{
    /// <summary>
    /// Repository used to work with a policy database
    /// </summary>
    public class PolicyRepository:IRestrictionPaths
    {

        #region Explicit IRestrictionPaths Members

        /// <summary>
        /// Gets all rows in the RestrictedPaths db table
        /// </summary>
        List<CheckinRestriction> IRestrictionPaths.GetAll()
        {
            // Builds a fresh list on every call. An empty table yields an empty list, not null.
            List<CheckinRestriction> restrictionList = new List<CheckinRestriction>();
            // The using blocks close the reader, command and connection even when a read throws,
            // so no partial list is returned.
            using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("dbo.RestrictedPaths_GetAll", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    using(SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Columns are read by position 0 to 5, so the stored procedure must
                            // return them in this order and with these types. Any NULL value makes
                            // the typed getters throw, which aborts the whole read.
                            int id = reader.GetInt32(0);
                            string type = reader.GetString(1);
                            string message = reader.GetString(2);
                            string typeExtra = reader.GetString(3);
                            string path = reader.GetString(4);
                            bool includeSubpaths = reader.GetBoolean(5);

                            restrictionList.Add(new CheckinRestriction(id, type, message, typeExtra, path, includeSubpaths));
                        }
                    }
                    
                }
            }
            return restrictionList;
        }

        /// <summary>
        /// Insert, Update and Delete always throw, so callers can only read through this
        /// repository.
        /// </summary>
        void IRestrictionPaths.Insert(CheckinRestriction cr)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        void IRestrictionPaths.Update(CheckinRestriction cr)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        void IRestrictionPaths.Delete(int id)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }

}
