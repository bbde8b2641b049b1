/*
 * Writes one build-log entry per call by running the stored procedure dbo.Log_WriteEntry over a
 * new SQL connection, whose string comes from Common. The two shorter overloads pass empty strings
 * for the omitted buildUri and message, and the full overload turns those into database nulls. An
 * empty triggeredBy is replaced by the current Windows account name.
 */
using System;
using System.Security.Principal;
using System.Data;
using System.Data.SqlClient;

namespace Calrafen.BuildLab.Core.Logging
{
	public static class BuildLog
	{
		public static void WriteEntryToLog(string eventType, string teamProjectName, string buildType, string triggeredBy)
		{
			WriteEntryToLog(eventType, teamProjectName, buildType, triggeredBy, "", "");
		}

		public static void WriteEntryToLog(string eventType, string teamProjectName, string buildType, string triggeredBy, string buildUri)
		{
			WriteEntryToLog(eventType, teamProjectName, buildType, triggeredBy, buildUri, "");
		}

		public static void WriteEntryToLog(string eventType, string teamProjectName, string buildType, string triggeredBy, string buildUri, string message)
		{
			// Only the exact empty string triggers this fallback; a null triggeredBy is passed on
			// unchanged.
			if (triggeredBy == string.Empty)
				triggeredBy = WindowsIdentity.GetCurrent().Name;

			using (SqlConnection cn = new SqlConnection(Common.GetConnectionString()))
			{
				cn.Open();

				using (SqlCommand cmd = new SqlCommand("dbo.Log_WriteEntry", cn))
				{
					// Sizes bound each value, for example up to 32 characters for the event type.
					cmd.Parameters.Add("@EventType", SqlDbType.NVarChar, 32);
					cmd.Parameters.Add("@TeamProject", SqlDbType.NVarChar, 128);
					cmd.Parameters.Add("@BuildType", SqlDbType.NVarChar, 128);
					cmd.Parameters.Add("@TriggeredBy", SqlDbType.NVarChar, 512);
					cmd.Parameters.Add("@BuildUri", SqlDbType.NVarChar, 512);
					cmd.Parameters.Add("@Message", SqlDbType.NText);

					cmd.Parameters["@EventType"].Value = eventType;
					cmd.Parameters["@TeamProject"].Value = teamProjectName;
					cmd.Parameters["@BuildType"].Value = buildType;
					cmd.Parameters["@TriggeredBy"].Value = triggeredBy;

					// Empty strings are stored as database NULL rather than as empty text.
					if (buildUri == string.Empty)
						cmd.Parameters["@BuildUri"].Value = DBNull.Value;
					else
						cmd.Parameters["@BuildUri"].Value = buildUri;

					if (message == string.Empty)
						cmd.Parameters["@Message"].Value = DBNull.Value;
					else
						cmd.Parameters["@Message"].Value = message;

					cmd.CommandType = CommandType.StoredProcedure;
					cmd.ExecuteNonQuery();
				}
			}
		}
	}
}
