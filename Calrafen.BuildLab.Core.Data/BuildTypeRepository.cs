/*
 * Loads and saves build type settings, retention policies and triggers, through SQL Server stored
 * procedures in the dbo schema. GetTeamProject builds a new TeamProject and fills it from one
 * procedure call that returns two result sets: retention rows first, then trigger rows, each
 * grouped by build type name. Each write method opens its own connection, sets typed parameters
 * and runs one procedure without reading a result back. The methods share no state and need no
 * call order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core.Data
{
	/// <summary>
	/// The interface is implemented explicitly, so these members can only be called through an
	/// IBuildTypeRepository reference, not through a BuildTypeRepository variable.
	/// </summary>
	public class BuildTypeRepository : IBuildTypeRepository
	{	
		/// <summary>
		/// Fills project.BuildTypes in place. A BuildType is created the first time its name
		/// appears in either result set, so a build type with no policy or trigger rows never
		/// appears. Rows are read by column position, so the procedure's column order must match
		/// the reads below.
		/// </summary>
		private void PopulateBuildTypeInfoForProject(TeamProject project)
		{
			using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
			{
				conn.Open();
				
				using (SqlCommand cmd = new SqlCommand("dbo.BuildType_Get",conn))
				{
					cmd.Parameters.Add("@TeamProject",SqlDbType.NVarChar,128);
					cmd.Parameters["@TeamProject"].Value = project.Name;

					cmd.CommandType = CommandType.StoredProcedure;
	
					using (SqlDataReader reader = cmd.ExecuteReader())
					{
						BuildType buildType = null;
						RetentionPolicy ret = null;
						Trigger trig = null;

						string buildTypeName;
						int retentionId;
						BuildStatus buildStatus;
						BuildQuality buildQuality;
						RetentionPolicyType policyType;
						int? retentionQuantity;
						
						int triggerId;
						TriggerType triggerType;
						string triggerData;
						string triggerParameters;

						#region Retention Policies
						while (reader.Read())
						{
							buildTypeName = reader.GetString(0);
							retentionId = reader.GetInt32(1);

							// Text columns are mapped to enum members by name, ignoring case. An
							// unknown name makes Enum.Parse throw, which stops the whole load.
							buildStatus = (BuildStatus)System.Enum.Parse(typeof(BuildStatus),reader.GetString(2),true);
							buildQuality = (BuildQuality)System.Enum.Parse(
								typeof(BuildQuality),
								reader.GetString(3),
								true);
							policyType = (RetentionPolicyType)System.Enum.Parse(
								typeof(RetentionPolicyType),
								reader.GetString(4),
								true);
							// A NULL quantity stays null; calling GetInt32 on it would throw.
							retentionQuantity = reader.IsDBNull(5) ? (int?) null : reader.GetInt32(5);

							// Rows for one build type may come in any order. The lookup makes
							// every later row with the same name reuse the BuildType created by
							// the first row.
							if (project.BuildTypes.ContainsKey(buildTypeName)) 
							{
								buildType = project.BuildTypes[buildTypeName];
							} 
							else 
							{
								buildType = new BuildType(project.Name,buildTypeName);
								project.BuildTypes.Add(buildTypeName,buildType);
							}

							// If the same policy ID appears twice, the first row's values are kept
							// and the later row is ignored.
							if (buildType.RetentionPolicies.ContainsKey(retentionId)) 
							{
								ret = buildType.RetentionPolicies[retentionId];
							} 
							else 
							{
								ret = new RetentionPolicy(
									buildType,
									retentionId,
									buildStatus,
									buildQuality,
									policyType,
									retentionQuantity);
								buildType.RetentionPolicies.Add(
									retentionId,
									ret);
							}
						}
						#endregion

						#region Triggers
						// Moves to the second result set, so the procedure must return trigger
						// rows after the policy rows.
						reader.NextResult();
						while (reader.Read())
						{
							buildTypeName = reader.GetString(0);
							triggerId = reader.GetInt32(1);

							triggerType = (TriggerType)System.Enum.Parse(
								typeof(TriggerType),
								reader.GetString(2),
								true);
							triggerData = reader.GetString(3);
							// A NULL parameters column becomes an empty string before it reaches
							// the deserializer.
							triggerParameters = reader.IsDBNull(4) ? "" : reader.GetString(4);
							
							if (project.BuildTypes.ContainsKey(buildTypeName)) 
							{
								buildType = project.BuildTypes[buildTypeName];
							} 
							else 
							{
								buildType = new BuildType(project.Name,buildTypeName);
								project.BuildTypes.Add(buildTypeName,buildType);
							}

							if (buildType.Triggers.ContainsKey(triggerId)) 
							{
								trig = buildType.Triggers[triggerId];
							}
							else
							{
								// The stored data string, which the write methods build as Data, a
								// '|' and the serialized servers, is passed whole to both the path
								// extractor and the server deserializer.
								trig = new Trigger(
									buildType,
									triggerId,
									triggerType,
									Common.ExtractTriggerPath(triggerData),
									Common.DeserializeBuildServers(triggerData),
									Common.DeserializeBuildParams(triggerParameters));
								buildType.Triggers.Add(
									triggerId,
									trig);
							}
						}
						#endregion
					}
				}
			}
		}
		/// <summary>
		/// Builds a new TeamProject on every call and caches nothing, so two calls return two
		/// separate object graphs.
		/// </summary>
		TeamProject IBuildTypeRepository.GetTeamProject(string teamProjectName)
		{
			TeamProject project = new TeamProject(teamProjectName);
			PopulateBuildTypeInfoForProject(project);
			return project;
		}

		/// <summary>
		/// The copy happens entirely inside the procedure. No loaded TeamProject is touched, so one
		/// loaded earlier will not show the copy until it is loaded again.
		/// </summary>
		void IBuildTypeRepository.CopyBuildType(string sourceTeamProjectName,string sourceBuildTypeName, string targetTeamProjectName, string targetBuildTypeName)
		{
			using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
			{
				conn.Open();
				
				using (SqlCommand cmd = new SqlCommand("dbo.BuildType_CopyConfig",conn))
				{
					cmd.Parameters.Add("@SrcTeamProject",SqlDbType.NVarChar,128);
					cmd.Parameters.Add("@SrcBuildType",SqlDbType.NVarChar,128);
					cmd.Parameters.Add("@DstTeamProject",SqlDbType.NVarChar,128);
					cmd.Parameters.Add("@DstBuildType",SqlDbType.NVarChar,128);
					
					cmd.Parameters["@SrcTeamProject"].Value = sourceTeamProjectName;
					cmd.Parameters["@SrcBuildType"].Value = sourceBuildTypeName;
					cmd.Parameters["@DstTeamProject"].Value = targetTeamProjectName;
					cmd.Parameters["@DstBuildType"].Value = targetBuildTypeName;
					
					cmd.CommandType = CommandType.StoredProcedure;
					
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Quantity is a plain int here, so a policy with no quantity cannot be added through this
		/// method; UpdateRetentionPolicy can set a null one. The new ID is not returned, so the
		/// project must be reloaded to see the policy.
		/// </summary>
		void IBuildTypeRepository.AddRetentionPolicyToBuildType(string teamProject, string buildType, BuildStatus buildStatus, BuildQuality buildQuality, RetentionPolicyType type, int quantity)
		{
			using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
			{
				conn.Open();
				
				using (SqlCommand cmd = new SqlCommand("dbo.BuildType_AddRetentionPolicy",conn))
				{
					cmd.Parameters.Add("@TeamProject",SqlDbType.NVarChar,128);
					cmd.Parameters.Add("@BuildType",SqlDbType.NVarChar,128);
					
					cmd.Parameters.Add("@BuildStatus",SqlDbType.NVarChar,16);
					cmd.Parameters.Add("@BuildQuality",SqlDbType.NVarChar,32);
					cmd.Parameters.Add("@PolicyType",SqlDbType.NVarChar,16);
					cmd.Parameters.Add("@Quantity",SqlDbType.Int);

					cmd.Parameters["@TeamProject"].Value = teamProject;
					cmd.Parameters["@BuildType"].Value = buildType;
					cmd.Parameters["@BuildStatus"].Value = buildStatus;
					cmd.Parameters["@BuildQuality"].Value = buildQuality;
					cmd.Parameters["@PolicyType"].Value = type;
					cmd.Parameters["@Quantity"].Value = quantity;
					
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.ExecuteNonQuery();
				}
			}
		}

		void IBuildTypeRepository.AddTriggerToBuildType(string teamProject, string buildType, Trigger trigger)
		{
			using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
			{
				conn.Open();
				
				using (SqlCommand cmd = new SqlCommand("dbo.BuildType_AddTrigger",conn))
				{
					cmd.Parameters.Add("@TeamProject",SqlDbType.NVarChar,128);
					cmd.Parameters.Add("@BuildType",SqlDbType.NVarChar,128);
					cmd.Parameters.Add("@TriggerType",SqlDbType.NVarChar,16);
					cmd.Parameters.Add("@Data",SqlDbType.NVarChar,256);
					cmd.Parameters.Add("@Parameters",SqlDbType.NText);

					cmd.Parameters["@TeamProject"].Value = teamProject;
					cmd.Parameters["@BuildType"].Value = buildType;
					cmd.Parameters["@TriggerType"].Value = trigger.Type;
					// The server list is stored in the same 256-character column as the trigger
					// data, joined by '|'. This is the combined string the load method passes to
					// its helpers.
					cmd.Parameters["@Data"].Value = trigger.Data + '|' 
						+ Common.SerializeBuildServers(trigger.Servers);
					cmd.Parameters["@Parameters"].Value = Common.SerializeBuildParams(trigger.Parameters);

					cmd.CommandType = CommandType.StoredProcedure;
					cmd.ExecuteNonQuery();
				}
			}
		}

		void IBuildTypeRepository.UpdateRetentionPolicy(RetentionPolicy policy)
		{
			using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
			{
				conn.Open();
				
				using (SqlCommand cmd = new SqlCommand("dbo.BuildType_UpdateRetentionPolicy",conn))
				{
					cmd.Parameters.Add("@ID",SqlDbType.Int);
					
					cmd.Parameters.Add("@BuildStatus",SqlDbType.NVarChar,16);
					cmd.Parameters.Add("@BuildQuality",SqlDbType.NVarChar,32);
					cmd.Parameters.Add("@PolicyType",SqlDbType.NVarChar,16);
					cmd.Parameters.Add("@Quantity",SqlDbType.Int);

					// The policy is found by ID alone. Its build type and project are not sent, so
					// this method cannot move a policy to another build type.
					cmd.Parameters["@ID"].Value = policy.ID;
					cmd.Parameters["@BuildStatus"].Value = policy.BuildStatus;
					cmd.Parameters["@BuildQuality"].Value = policy.BuildQuality;
					cmd.Parameters["@PolicyType"].Value = policy.Type;
					// A null RetentionQuantity, as the load method reads a NULL quantity back, is sent
					// as DBNull: a null value would leave the parameter out of the call.
					cmd.Parameters["@Quantity"].Value = (object)policy.RetentionQuantity ?? DBNull.Value;
					
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.ExecuteNonQuery();
				}
			}
		}

		void IBuildTypeRepository.UpdateTrigger(Trigger trigger)
		{
			using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
			{
				conn.Open();
				
				using (SqlCommand cmd = new SqlCommand("dbo.BuildType_UpdateTrigger",conn))
				{
					cmd.Parameters.Add("@ID",SqlDbType.Int);
					cmd.Parameters.Add("@TriggerType",SqlDbType.NVarChar,16);
					cmd.Parameters.Add("@Data",SqlDbType.NVarChar,256);
					cmd.Parameters.Add("@Parameters",SqlDbType.NText);

					cmd.Parameters["@ID"].Value = trigger.ID;
					cmd.Parameters["@TriggerType"].Value = trigger.Type;
					// Uses the same '|' format as AddTriggerToBuildType. Both writers and the load
					// method depend on it, so a change to the format must be made in all three.
					cmd.Parameters["@Data"].Value = trigger.Data + '|' 
						+ Common.SerializeBuildServers(trigger.Servers);
					cmd.Parameters["@Parameters"].Value = Common.SerializeBuildParams(trigger.Parameters);

					cmd.CommandType = CommandType.StoredProcedure;
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Only the database row is deleted. Any loaded BuildType still holds the policy in its
		/// RetentionPolicies dictionary.
		/// </summary>
		void IBuildTypeRepository.DeleteRetentionPolicy(int id)
		{
			using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
			{
				conn.Open();
				
				using (SqlCommand cmd = new SqlCommand("dbo.BuildType_DeleteRetentionPolicy",conn))
				{
					cmd.Parameters.Add("@ID",SqlDbType.Int);
					cmd.Parameters["@ID"].Value = id;
					
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Same pattern as DeleteRetentionPolicy, run against the trigger procedure; loaded
		/// Triggers dictionaries also keep the removed entry.
		/// </summary>
		void IBuildTypeRepository.DeleteTrigger(int id)
		{
			using (SqlConnection conn = new SqlConnection(Common.GetConnectionString()))
			{
				conn.Open();
				
				using (SqlCommand cmd = new SqlCommand("dbo.BuildType_DeleteTrigger",conn))
				{
					cmd.Parameters.Add("@ID",SqlDbType.Int);
					cmd.Parameters["@ID"].Value = id;
					
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.ExecuteNonQuery();
				}
			}
		}
	}
}
