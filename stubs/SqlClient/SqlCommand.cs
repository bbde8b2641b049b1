// Part of the stand-in for SQL Server and its client (System.Data.SqlClient), which hands the work
// to PostgreSQL through Npgsql; kept in stubs/.
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace System.Data.SqlClient
{
	/// <summary>
	/// A batch of SQL or a stored procedure call. A stored procedure is a PostgreSQL function called
	/// as SELECT * FROM name(...) with the parameters in the order they were added; in text (the
	/// installer's, which takes no parameters), SQL Server's [bracketed] identifiers become
	/// "quoted" ones.
	/// </summary>
	public sealed class SqlCommand : IDisposable
	{
		private readonly string _text;
		private readonly SqlConnection _connection;
		private readonly SqlParameterCollection _parameters = new SqlParameterCollection();

		public SqlCommand(string cmdText, SqlConnection connection)
		{
			_text = cmdText;
			_connection = connection;
			CommandType = CommandType.Text;
		}

		public SqlParameterCollection Parameters
		{
			get { return _parameters; }
		}

		public CommandType CommandType { get; set; }

		public int ExecuteNonQuery()
		{
			// SQL Server runs an empty batch (what is left after the last GO, say) as nothing.
			if (CommandType == CommandType.Text && string.IsNullOrWhiteSpace(_text))
			{
				return -1;
			}
			using (NpgsqlCommand command = Build())
			{
				return SqlException.Run(() => command.ExecuteNonQuery());
			}
		}

		public SqlDataReader ExecuteReader()
		{
			return new SqlDataReader(_connection.Connection, Build());
		}

		public void Dispose()
		{
		}

		private NpgsqlCommand Build()
		{
			NpgsqlCommand command = new NpgsqlCommand();
			command.Connection = _connection.Connection;
			if (CommandType == CommandType.StoredProcedure)
			{
				StringBuilder call = new StringBuilder("SELECT * FROM ").Append(_text).Append('(');
				for (int i = 0; i < _parameters.Items.Count; i++)
				{
					// SQL Server's client leaves a parameter whose value is null out of the call.
					if (_parameters.Items[i].Value == null)
					{
						throw SqlException.NotSupplied(_text, _parameters.Items[i].ParameterName);
					}
					call.Append(i == 0 ? "@p" : ", @p").Append(i);
					command.Parameters.Add(_parameters.Items[i].ToNpgsql("p" + i));
				}
				command.CommandText = call.Append(')').ToString();
			}
			else
			{
				command.CommandText = Regex.Replace(_text, @"\[((?:[^\]]|\]\])*)\]", m => "\"" + m.Groups[1].Value.Replace("]]", "]").Replace("\"", "\"\"") + "\"");
			}
			return command;
		}
	}
}
