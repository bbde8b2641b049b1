using System;
using System.Security.Principal;

using System.Data;
using System.Data.SqlClient;

using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core.Data
{
	/// <summary>
	/// This class provides means to record events in the build log.
	/// All included methods are static.
	/// </summary>
	public static class BuildLog
	{
		/// <summary>
		/// Writes a entry to the build log. Accepted event type is any included in the 
		/// EventType enumerator and empty strings are used for build uri and message.
		/// </summary>
		/// <param name="eventType">An EventType value</param>
		/// <param name="teamProjectName">Name of team project</param>
		/// <param name="buildType">Name of build definition</param>
		/// <param name="triggeredBy">User who triggered the event</param>
		public static void WriteEntryToLog(Model.EventType eventType, string teamProjectName, string buildType, string triggeredBy)
		{
			// Use empty string and then defaults will be used
			WriteEntryToLog(eventType, teamProjectName, buildType, triggeredBy, "", "");
		}

		/// <summary>
		/// Overload that leaves the message empty, so it is stored as NULL and nothing is traced.
		/// </summary>
		public static void WriteEntryToLog(Model.EventType eventType, string teamProjectName, string buildType, string triggeredBy, string buildUri)
		{
			WriteEntryToLog(eventType, teamProjectName, buildType, triggeredBy, buildUri, "");
		}

		public static void WriteEntryToLog(Model.EventType eventType, string teamProjectName, string buildType, string triggeredBy, string buildUri, string message)
		{
			// If error message exist - write it to the trace error channel
			if (!string.IsNullOrEmpty(message))
			{
				// Only entries that carry a message are also written to the trace error channel,
				// before the database write.
				System.Diagnostics.Trace.TraceError("{0} An error occurred in {1} for {2} the casue was: {3}",
					DateTime.Now, teamProjectName, buildType, message);
			}

			// If no user is set - use the security context
			if (triggeredBy == string.Empty)
			{
				// Only an exact empty string falls back to the current Windows identity; a null
				// user is passed on unchanged.
				triggeredBy = WindowsIdentity.GetCurrent().Name;
			}

			// Open a connection to the database
			using (SqlConnection con = new SqlConnection(Common.GetConnectionString()))
			{
				con.Open();

				// Create a command and bind it to the stored procedure...
				using (SqlCommand cmd = new SqlCommand("dbo.Log_WriteEntry", con))
				{
					// ...and create its parameters
					cmd.Parameters.Add("@EventType", SqlDbType.NVarChar, 32);
					cmd.Parameters.Add("@TeamProject", SqlDbType.NVarChar, 128);
					cmd.Parameters.Add("@BuildType", SqlDbType.NVarChar, 128);
					cmd.Parameters.Add("@TriggeredBy", SqlDbType.NVarChar, 512); 
					cmd.Parameters.Add("@BuildUri", SqlDbType.NVarChar, 512);
					cmd.Parameters.Add("@Message", SqlDbType.NText);

					// Set parameter values
					cmd.Parameters["@EventType"].Value = eventType;
					// Team project and build type are always sent as given, with no empty-to-NULL
					// mapping.
					cmd.Parameters["@TeamProject"].Value = teamProjectName;
					cmd.Parameters["@BuildType"].Value = buildType;
					cmd.Parameters["@TriggeredBy"].Value = triggeredBy;

					// Empty build uri and message are stored as NULL, mirroring how the log list
					// turns NULL back into "".
					if (buildUri == string.Empty)
					{
						cmd.Parameters["@BuildUri"].Value = DBNull.Value;
					}
					else
					{
						cmd.Parameters["@BuildUri"].Value = buildUri;
					}

					if (message == string.Empty)
					{
						cmd.Parameters["@Message"].Value = DBNull.Value;
					}
					else
					{
						cmd.Parameters["@Message"].Value = message;
					}

					cmd.CommandType = CommandType.StoredProcedure;

					// Execute without reading any result
					cmd.ExecuteNonQuery();
				}
			}			
		}
	}
}
