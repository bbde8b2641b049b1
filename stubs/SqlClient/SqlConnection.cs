// Part of the stand-in for SQL Server and its client (System.Data.SqlClient), which hands the work
// to PostgreSQL through Npgsql; kept in stubs/.
extern alias sysdata;
using Npgsql;
using DbConnectionStringBuilder = sysdata::System.Data.Common.DbConnectionStringBuilder;

namespace System.Data.SqlClient
{
	/// <summary>
	/// A connection to the server named in a SQL Server connection string: Data Source=host[,port];
	/// Initial Catalog=database; Integrated Security=SSPI (the OS user's role of the same name).
	/// Database "master" is PostgreSQL's "postgres".
	/// </summary>
	public sealed class SqlConnection : IDisposable
	{
		private readonly NpgsqlConnection _connection;

		public SqlConnection(string connectionString)
		{
			DbConnectionStringBuilder given = new DbConnectionStringBuilder();
			given.ConnectionString = connectionString;
			NpgsqlConnectionStringBuilder pg = new NpgsqlConnectionStringBuilder();

			string[] server = Value(given, "Data Source", "localhost").Split(',');
			pg.Host = server[0].Trim();
			if (server.Length > 1)
			{
				pg.Port = int.Parse(server[1].Trim());
			}
			pg.Database = Database(Value(given, "Initial Catalog", "master"));
			// The program uses no System.Transactions; Mono's WCF leaves a completed ambient scope on
			// its threads, and a connection enlisted in it would never commit.
			pg.Enlist = false;

			// Every connection string uses Integrated Security: the OS user's role.
			pg.Username = Environment.UserName;
			_connection = new NpgsqlConnection(pg.ConnectionString);
		}

		internal NpgsqlConnection Connection
		{
			get { return _connection; }
		}

		public void Open()
		{
			SqlException.Run(() => { _connection.Open(); return 0; });
		}

		public void ChangeDatabase(string database)
		{
			SqlException.Run(() => { _connection.ChangeDatabase(Database(database)); return 0; });
		}

		public void Dispose()
		{
			_connection.Dispose();
		}

		private static string Database(string name)
		{
			return string.Equals(name, "master", StringComparison.OrdinalIgnoreCase) ? "postgres" : name;
		}

		private static string Value(DbConnectionStringBuilder builder, string key, string otherwise)
		{
			object value;
			return builder.TryGetValue(key, out value) ? Convert.ToString(value) : otherwise;
		}
	}
}
