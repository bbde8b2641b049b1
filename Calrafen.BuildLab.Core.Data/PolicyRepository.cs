/*
 * Reads and writes check-in restriction rows in a SQL Server database, using only stored
 * procedures. Each member opens its own connection from Common.GetConnectionString, runs one
 * procedure, and disposes everything through using blocks, so calls share no state and need no set
 * order. Insert and Update both get the five value columns from AddRestrictionParameters, and
 * Update and Delete also pass @ID. GetAll builds one CheckinRestriction per result row, reading
 * the columns by position.
 */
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
            // Stays empty and is still returned when the procedure yields no rows.
            List<CheckinRestriction> restrictionList = new List<CheckinRestriction>();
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
                            // Ordinals must match the procedure's select list: id, path, name,
                            // type, comment, flag. A NULL in any of these columns makes its Get
                            // call throw partway through the read.
                            int id = reader.GetInt32(0);
                            string path = reader.GetString(1);
                            string name = reader.GetString(2);
                            string type = reader.GetString(3);
                            string comment = reader.GetString(4);
                            bool breakOnFirstViolation = reader.GetBoolean(5);

                            restrictionList.Add(new CheckinRestriction(id, path, name, type, comment, breakOnFirstViolation));
                        }
                    }
                    
                }
            }
            return restrictionList;
        }

        /// <summary>
        /// Adds a row to RestrictedPaths; the database gives it its id.
        /// </summary>
        void IRestrictionPaths.Insert(CheckinRestriction cr)
        {
            using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("dbo.RestrictedPaths_Insert", conn))
                {
                    AddRestrictionParameters(cmd, cr);
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The new id is not read back, so cr keeps whatever Identity it was built
                    // with.
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Overwrites the row whose id is cr.Identity.
        /// </summary>
        void IRestrictionPaths.Update(CheckinRestriction cr)
        {
            using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("dbo.RestrictedPaths_Update", conn))
                {
                    // @ID is added before the shared parameters, but stored procedure parameters
                    // bind by name, so the order is not significant.
                    cmd.Parameters.Add("@ID", SqlDbType.Int);
                    cmd.Parameters["@ID"].Value = cr.Identity;
                    AddRestrictionParameters(cmd, cr);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes the row with the given id. The row count from ExecuteNonQuery is ignored, so an
        /// id that matches nothing gives no error here.
        /// </summary>
        void IRestrictionPaths.Delete(int id)
        {
            using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("dbo.RestrictedPaths_Delete", conn))
                {
                    cmd.Parameters.Add("@ID", SqlDbType.Int);
                    cmd.Parameters["@ID"].Value = id;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The row's values in the column order GetAll reads: path, name, type, comment,
        /// break on first violation.
        /// </summary>
        private static void AddRestrictionParameters(SqlCommand cmd, CheckinRestriction cr)
        {
            // All five parameters are declared first and then filled by name below. Path is capped
            // at 260 characters, name and type at 128, and comment is NText with no declared
            // length.
            cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 260);
            cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 128);
            cmd.Parameters.Add("@Type", SqlDbType.NVarChar, 128);
            cmd.Parameters.Add("@Comment", SqlDbType.NText);
            cmd.Parameters.Add("@BreakOnFirstViolation", SqlDbType.Bit);

            // Each value is taken straight from cr, so cr must be fully populated before Insert or
            // Update is called.
            cmd.Parameters["@Path"].Value = cr.Path;
            cmd.Parameters["@Name"].Value = cr.Name;
            cmd.Parameters["@Type"].Value = cr.Type;
            cmd.Parameters["@Comment"].Value = cr.Comment;
            cmd.Parameters["@BreakOnFirstViolation"].Value = cr.BreakOnFirstViolation;
        }

        #endregion
    }

}
