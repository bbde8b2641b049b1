using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core.Data
{
	/// <summary>
	/// Queue access through stored procedures; the admin interface adds listing, reordering and
	/// removal.
	/// </summary>
	public class BuildQueueRepository : IBuildQueueRepository, IBuildQueueRepositoryAdmin
	{
		/// <summary>
		/// Gets a generic list of all pending builds in the queue. Optional filter can be
		/// applied in order to shortern the database access and application response...
		/// </summary>
		/// <param name="teamProject">Team Project filter</param>
		/// <param name="buildType">Build Type</param>
		/// <returns></returns>
		List<QueueEntry> IBuildQueueRepositoryAdmin.ListQueuedBuilds(string teamProject, string buildType)		
		{
			// The list to be returned from web method
			List<QueueEntry> queueEntries = new List<QueueEntry>();

			// Open connection to db
			using (SqlConnection con = new SqlConnection(Common.GetConnectionString()))
			{
				con.Open();

				// Create call to stored procedure and its params
				using (SqlCommand cmd = new SqlCommand("dbo.Queue_List", con))
				{
					cmd.Parameters.Add("@TeamProject", SqlDbType.NVarChar, 128);
					cmd.Parameters.Add("@BuildType", SqlDbType.NVarChar, 128);
					
					// Empty filters go to the procedure as NULL, which lets it skip that filter.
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

					cmd.CommandType = CommandType.StoredProcedure;

					// Execute query
					using (SqlDataReader rdr = cmd.ExecuteReader())
					{
						// Loop through return set...
						while (rdr.Read())
						{
							/* ... and create build entry survice model object and add to collection */
							int id = rdr.GetInt32(0);
							// Columns are read by position: id, team project, build type, server,
							// changeset, owner, parameters. Peek and Pop read the same layout.
							string teamproject = rdr.GetString(1);
							string buildtype = rdr.GetString(2);
							string buildserver = rdr.GetString(3);
							// A NULL changeset becomes a null int? rather than zero.
							int? changeset = (rdr.IsDBNull(4)) ? new int?() : rdr.GetInt32(4);
							string user = (rdr.IsDBNull(5)) ? "" : rdr.GetString(5);							
							// NULL parameters become "", which deserializes into an empty
							// dictionary.
							string parameters = (rdr.IsDBNull(6)) ? "" : rdr.GetString(6);

							queueEntries.Add(new QueueEntry(id, teamproject, buildtype, buildserver, user, changeset, Common.DeserializeBuildParams(parameters)));
						}
					}
				}
			}

			return queueEntries;
		}

		/// <summary>
		/// Moves entry to the beginning of the queue. If moved entry is already at the
		/// beginning no operation is performed this allows the method to be called many
		/// times, even if it is unnecessary.
		/// </summary>
		/// <param name="id"></param>
		void IBuildQueueRepositoryAdmin.MoveBuildToBeginingOfQueue(int id)
		{
			using (SqlConnection con = new SqlConnection(Common.GetConnectionString()))
			{
				con.Open();

				using (SqlCommand cmd = new SqlCommand("dbo.Queue_MoveFirst", con))
				{
					cmd.Parameters.Add("@ID", SqlDbType.Int);
					cmd.Parameters["@ID"].Value = id;
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Moves entry to the end of the queue. If moved entry is already at the
		/// end no operation is performed this allows the method to be called many
		/// times, even if it is unnecessary.
		/// </summary>
		/// <param name="id"></param>
		void IBuildQueueRepositoryAdmin.MoveBuildToEndOfQueue(int id)
		{
			using (SqlConnection con = new SqlConnection(Common.GetConnectionString()))
			{
				con.Open();

				using (SqlCommand cmd = new SqlCommand("dbo.Queue_MoveLast", con))
				{
					cmd.Parameters.Add("@ID", SqlDbType.Int);
					cmd.Parameters["@ID"].Value = id;
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Removes entry from the queue.
		/// </summary>
		/// <param name="id"></param>
		void IBuildQueueRepositoryAdmin.RemoveBuildFromQueue(int id)
		{
			using (SqlConnection con = new SqlConnection(Common.GetConnectionString()))
			{
				con.Open();

				using (SqlCommand cmd = new SqlCommand("dbo.Queue_Remove", con))
				{
					cmd.Parameters.Add("@ID", SqlDbType.Int);
					cmd.Parameters["@ID"].Value = id;
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Adds a build request to the queue.
		/// </summary>
		/// <param name="entry"></param>
		void IBuildQueueRepository.PushBuildToQueue(QueueEntry entry)
		{
			using (SqlConnection con = new SqlConnection(Common.GetConnectionString()))
			{
				con.Open();

				using (SqlCommand cmd = new SqlCommand("dbo.Queue_Push", con))
				{
					cmd.Parameters.Add("@TeamProject", SqlDbType.NVarChar, 128);
					cmd.Parameters.Add("@BuildType", SqlDbType.NVarChar, 128);
					cmd.Parameters.Add("@BuildServer", SqlDbType.NVarChar, 128);
					cmd.Parameters.Add("@Changeset", SqlDbType.Int);
					cmd.Parameters.Add("@Owner", SqlDbType.NVarChar, 128);
					cmd.Parameters.Add("@BuildParams", SqlDbType.NText);

					cmd.Parameters["@TeamProject"].Value = entry.TeamProjectName;
					cmd.Parameters["@BuildType"].Value = entry.BuildTypeName;
					cmd.Parameters["@BuildServer"].Value = entry.BuildServer;

					// A null changeset and an empty owner are stored as NULL.
					if (entry.TriggeringChangesetID != null)
					{
						cmd.Parameters["@Changeset"].Value = entry.TriggeringChangesetID;
					}
					else
					{
						cmd.Parameters["@Changeset"].Value = DBNull.Value;
					}

					if (entry.TriggeringUser != string.Empty)
					{
						cmd.Parameters["@Owner"].Value = entry.TriggeringUser;
					}
					else
					{
						cmd.Parameters["@Owner"].Value = DBNull.Value;
					}

					// An empty parameter dictionary is stored as NULL instead of "", matching what
					// the readers expect.
					if (entry.OverriddenBuildParameters.Count > 0)
					{
						cmd.Parameters["@BuildParams"].Value = Common.SerializeBuildParams(entry.OverriddenBuildParameters);
					}
					else
					{
						cmd.Parameters["@BuildParams"].Value = DBNull.Value;
					}

					cmd.CommandType = CommandType.StoredProcedure;

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Association method for the build queue poller who peeks first build in the queue.
		/// No action is taken on the build.
		/// </summary>
		/// <returns>An QueueEntry with the values of the peeked next build</returns>
		QueueEntry IBuildQueueRepository.PeekNextBuildOnQueue(long id)
		{
			QueueEntry nextBuildOnQueue = null;

			using (SqlConnection con = new SqlConnection(Common.GetConnectionString()))
			{
				con.Open();

				using (SqlCommand cmd = new SqlCommand("dbo.Queue_Peek", con))
				{
					// Do NOT indicate null, use -1 for NULL
					cmd.Parameters.Add("@ID", SqlDbType.Int);

					// Any negative id, such as -1, is sent as NULL instead of an id.
					if (id > -1)
					{
						// The long id goes into an Int parameter, so values above int range do not
						// fit.
						cmd.Parameters["@ID"].Value = id;
					}
					else
					{
						cmd.Parameters["@ID"].Value = DBNull.Value;
					}

					cmd.CommandType = CommandType.StoredProcedure;

					using (SqlDataReader rdr = cmd.ExecuteReader())
					{
						// Only the first row is read; null is returned when the queue has no
						// matching entry.
						if (rdr.Read())
						{
							int queueID = rdr.GetInt32(0);
							string teamproject = rdr.GetString(1);
							string buildtype = rdr.GetString(2);
							string buildserver = rdr.GetString(3);
							int? changeset = (rdr.IsDBNull(4)) ? new int?() : rdr.GetInt32(4);
							string user = (rdr.IsDBNull(5)) ? "" : rdr.GetString(5);							
							string parameters = (rdr.IsDBNull(6)) ? "" : rdr.GetString(6);

							nextBuildOnQueue = new QueueEntry(queueID, teamproject, buildtype, buildserver, user, changeset, Common.DeserializeBuildParams(parameters));
						}
					}
				}
			}

			return nextBuildOnQueue;
		}

		/// <summary>
		/// Association method for the build queue poller who takes the first build from the queue for use.
		/// The value of the next build in the queue will be sent upon call return.
		/// </summary>
		/// <returns>An QueueEntry with the values of the popped next build</returns>
		QueueEntry IBuildQueueRepository.PopBuildFromQueue(long id)
		{
			QueueEntry nextBuildOnQueue = null;
			
			using (SqlConnection con = new SqlConnection(Common.GetConnectionString()))
			{
				con.Open();

				using (SqlCommand cmd = new SqlCommand("dbo.Queue_Pop", con))
				{
					cmd.Parameters.Add("@ID", SqlDbType.Int);

					// Same id rule as peek: a negative id is sent as NULL.
					if (id > -1)
					{
						cmd.Parameters["@ID"].Value = id;
					}
					else
					{
						cmd.Parameters["@ID"].Value = DBNull.Value;
					}

					cmd.CommandType = CommandType.StoredProcedure;

					using (SqlDataReader rdr = cmd.ExecuteReader())
					{
						// Returns null when nothing was popped; callers must check before use.
						if (rdr.Read())
						{
							int queueID = rdr.GetInt32(0);
							string teamproject = rdr.GetString(1);
							string buildtype = rdr.GetString(2);
							string buildserver = rdr.GetString(3);
							int? changeset = (rdr.IsDBNull(4)) ? new int?() : rdr.GetInt32(4);
							string user = (rdr.IsDBNull(5)) ? "" : rdr.GetString(5);							
							string parameters = (rdr.IsDBNull(6)) ? "" : rdr.GetString(6);
							
							nextBuildOnQueue = new QueueEntry(queueID, teamproject, buildtype, buildserver, user, changeset, Common.DeserializeBuildParams(parameters));
						}
					}
				}
			}

			return nextBuildOnQueue;
		}

		/// <summary>
		/// Association method for the build queue poller who takes the first build from the queue for use.
		/// Upon build failure the current consumer will increment its attemps counter leading to exhausting
		/// all build servers in the build servers column, or when system defined limit are exceeded...
		/// </summary>
		void IBuildQueueRepository.IncrementBuildDeliveryAttempts(long id)
		{
			using (SqlConnection con = new SqlConnection(Common.GetConnectionString()))
			{
				con.Open();

				using (SqlCommand cmd = new SqlCommand("dbo.Queue_IncrementDeliveryAttempt", con))
				{
					cmd.Parameters.Add("@ID", SqlDbType.Int);
					// The long id is sent through an Int parameter, so it must fit in int range.
					cmd.Parameters["@ID"].Value = id;
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Association method for the build queue poller who needs to gauge if the queue is emtpy or not.
		/// </summary>
		/// <returns>A long representing the table size</returns>
		long IBuildQueueRepository.QueueEntryCount()
		{
			using (SqlConnection con = new SqlConnection(Common.GetConnectionString()))
			{
				con.Open();

				using (SqlCommand cmd = new SqlCommand("dbo.Queue_Count", con))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					using (SqlDataReader rdr = cmd.ExecuteReader())
					{
						if (rdr.Read())
						{							
							// The procedure must return an int; GetInt32 fails on a bigint or NULL
							// count.
							return rdr.GetInt32(0);
						}
					}
				}
			}

			// No row returned
			return 0;
		}
	}
}
