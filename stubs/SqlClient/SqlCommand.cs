// Part of the stand-in for SQL Server and its client (System.Data.SqlClient), which hands the work
// to PostgreSQL through Npgsql; kept in stubs/.
using System.Text;
using Npgsql;

namespace System.Data.SqlClient
{
	/// <summary>
	/// A batch of SQL or a stored procedure call. A stored procedure is a PostgreSQL function called
	/// as SELECT * FROM name(...) with the parameters in the order they were added; in text,
	/// SQL Server's [bracketed] identifiers become "quoted" ones.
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
				StringBuilder call = new StringBuilder("SELECT * FROM ").Append(QuoteBrackets(_text)).Append('(');
				for (int i = 0; i < _parameters.Items.Count; i++)
				{
					call.Append(i == 0 ? "@p" : ", @p").Append(i);
					command.Parameters.Add(_parameters.Items[i].ToNpgsql("p" + i));
				}
				command.CommandText = call.Append(')').ToString();
			}
			else
			{
				command.CommandText = QuoteBrackets(_text);
				foreach (SqlParameter parameter in _parameters.Items)
				{
					command.Parameters.Add(parameter.ToNpgsql(parameter.ParameterName.TrimStart('@')));
				}
			}
			return command;
		}

		/// <summary>
		/// Turns [name] (with ]] for ]) into "name", leaving alone string literals, quoted
		/// identifiers, dollar-quoted bodies, comments and subscripts such as a[1] or ARRAY[1].
		/// </summary>
		internal static string QuoteBrackets(string sql)
		{
			StringBuilder result = new StringBuilder(sql.Length);
			int i = 0;
			while (i < sql.Length)
			{
				char c = sql[i];
				char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
				int end = i + 1;
				if (c == '\'' || c == '"')
				{
					end = sql.IndexOf(c, i + 1);
					while (end >= 0 && end + 1 < sql.Length && sql[end + 1] == c)
					{
						end = sql.IndexOf(c, end + 2);
					}
					end = end < 0 ? sql.Length : end + 1;
				}
				else if (c == '-' && next == '-')
				{
					end = sql.IndexOf('\n', i);
					end = end < 0 ? sql.Length : end;
				}
				else if (c == '/' && next == '*')
				{
					end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
					end = end < 0 ? sql.Length : end + 2;
				}
				else if (c == '$' && !IsWordChar(i > 0 ? sql[i - 1] : ' ') && !char.IsDigit(next))
				{
					int close = i + 1;
					while (close < sql.Length && IsWordChar(sql[close]))
					{
						close++;
					}
					if (close < sql.Length && sql[close] == '$')
					{
						string tag = sql.Substring(i, close - i + 1);
						end = sql.IndexOf(tag, close + 1, StringComparison.Ordinal);
						end = end < 0 ? sql.Length : end + tag.Length;
					}
				}
				else if (c == '[' && !(i > 0 && (IsWordChar(sql[i - 1]) || sql[i - 1] == ')' || sql[i - 1] == ']')))
				{
					StringBuilder name = new StringBuilder();
					int j = i + 1;
					for (; j < sql.Length; j++)
					{
						if (sql[j] == ']')
						{
							if (j + 1 < sql.Length && sql[j + 1] == ']')
							{
								j++;
							}
							else
							{
								break;
							}
						}
						name.Append(sql[j]);
					}
					if (j < sql.Length)
					{
						result.Append('"').Append(name.Replace("\"", "\"\"")).Append('"');
						i = j + 1;
						continue;
					}
				}
				result.Append(sql, i, end - i);
				i = end;
			}
			return result.ToString();
		}

		private static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}
	}
}
