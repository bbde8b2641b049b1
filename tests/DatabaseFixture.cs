using System;
using System.Collections;
using System.Configuration;
using System.Configuration.Install;
using System.Data.Common;
using System.Threading;
using Npgsql;
using TFSBuildLab.CreateDatabase;
using Xunit;

namespace Calrafen.BuildLab.Tests
{
	[CollectionDefinition("Database")]
	public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
	{
	}

	/// <summary>
	/// Installs the database that tfsBuildLabConnectionString names afresh, through the installer,
	/// once for the tests of the "Database" collection; checks go straight to PostgreSQL.
	/// </summary>
	public class DatabaseFixture
	{
		public static readonly string Server, Name;

		static DatabaseFixture()
		{
			DbConnectionStringBuilder settings = new DbConnectionStringBuilder();
			settings.ConnectionString = ConfigurationManager.AppSettings["tfsBuildLabConnectionString"];
			Server = (string)settings["Data Source"];
			Name = (string)settings["Initial Catalog"];
		}

		public DatabaseFixture()
		{
			Drop(Name);
			Install(Name, "BUILDLAB\\tests");
		}

		/// <summary>
		/// Runs the installer as installutil would, failing rather than hanging should it show its
		/// error MessageBox.
		/// </summary>
		public static void Install(string name, string account)
		{
			Exception error = null;
			Thread thread = new Thread(() =>
			{
				try
				{
					InstallContext context = new InstallContext();
					context.Parameters["dbserver"] = Server;
					context.Parameters["dbname"] = name;
					context.Parameters["dbaccount"] = account;
					new CreateDatabase { Context = context }.Install(new Hashtable());
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			thread.IsBackground = true;
			thread.Start();
			Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the installer did not return (an error dialog?)");
			Assert.Null(error);
		}

		public static void Drop(string name)
		{
			Query("postgres", "DROP DATABASE IF EXISTS \"" + name + "\" WITH (FORCE)");
		}

		/// <summary>
		/// The first column of the first row of a query on the named database, its values given as
		/// @p0, @p1...
		/// </summary>
		public static object Query(string database, string sql, params object[] values)
		{
			string[] server = Server.Split(',');
			NpgsqlConnectionStringBuilder pg = new NpgsqlConnectionStringBuilder();
			pg.Host = server[0];
			pg.Port = server.Length > 1 ? int.Parse(server[1]) : 5432;
			pg.Database = database;
			pg.Username = Environment.UserName;
			pg.Pooling = false;
			using (NpgsqlConnection connection = new NpgsqlConnection(pg.ConnectionString))
			using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
			{
				connection.Open();
				for (int i = 0; i < values.Length; i++)
				{
					command.Parameters.AddWithValue("p" + i, values[i]);
				}
				return command.ExecuteScalar();
			}
		}
	}
}
