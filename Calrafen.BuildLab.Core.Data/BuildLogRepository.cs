using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core.Data
{
	/// <summary>
	/// Reads the build log through the dbo.Log_List stored procedure; each call opens and disposes
	/// its own connection.
	/// </summary>
	public class BuildLogRepository : IBuildLogRepository
	{
		#region IBuildLogRepository members
		List<LogEntry> IBuildLogRepository.ListBuildEvents(string teamProject, string buildType, string eventType, DateTime startDTM, DateTime endDTM)
		{
			// The list to be returned from web method
			List<LogEntry> entries = new List<LogEntry>();

			// Open connection to db
			using (SqlConnection con = new SqlConnection(Common.GetConnectionString()))
			{
				con.Open();

				// Create call to stored procedure and its params
				using (SqlCommand cmd = new SqlCommand("dbo.Log_List", con))
				{
					cmd.Parameters.Add("@TeamProject", SqlDbType.NVarChar, 128);
					cmd.Parameters.Add("@BuildType", SqlDbType.NVarChar, 128);
					cmd.Parameters.Add("@EventType", SqlDbType.NVarChar, 32);
					cmd.Parameters.Add("@StartDTM", SqlDbType.DateTime);
					cmd.Parameters.Add("@EndDTM", SqlDbType.DateTime);

					// An empty filter is sent as NULL so that filter is left out; a null string is
					// not empty and is passed as it is.
					if (teamProject != string.Empty)
					{
						cmd.Parameters["@TeamProject"].Value = teamProject;
					}
					else
					{
						cmd.Parameters["@TeamProject"].Value = DBNull.Value;
					}

					if (buildType != string.Empty)
					{
						cmd.Parameters["@BuildType"].Value = buildType;
					}
					else
					{
						cmd.Parameters["@BuildType"].Value = DBNull.Value;
					}

					if (eventType != string.Empty)
					{
						cmd.Parameters["@EventType"].Value = eventType;
					}
					else
					{
						cmd.Parameters["@EventType"].Value = DBNull.Value;
					}

					cmd.Parameters["@StartDTM"].Value = startDTM;
					cmd.Parameters["@EndDTM"].Value = endDTM;

					cmd.CommandType = CommandType.StoredProcedure;

					// Execute query
					using (SqlDataReader rdr = cmd.ExecuteReader())
					{
						// Loop through return set...
						while (rdr.Read())
						{
							/* ... and create table entry survice model object and add to collection */
							// Columns are read by position, so the order of the procedure's result
							// set must stay in step with these indexes.
							DateTime timestamp = rdr.GetDateTime(1);
							string logEventType = rdr.GetString(2);
							string logTeamProject = rdr.GetString(3);
							string logBuildType = rdr.GetString(4);
							// User, build uri and message may be NULL in the table and come back
							// as empty strings.
							string user = (rdr.IsDBNull(5)) ? "" : rdr.GetString(5);
							string buildUri = (rdr.IsDBNull(6)) ? "" : rdr.GetString(6);
							string message = (rdr.IsDBNull(7)) ? "" : rdr.GetString(7);

							entries.Add(new LogEntry(timestamp, logEventType, logTeamProject, logBuildType, user, buildUri, message));
						}
					}
				}
			}
			
			return entries;
		}
		#endregion
	}
}
