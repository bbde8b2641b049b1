// Part of the stand-in for SQL Server and its client (System.Data.SqlClient), which hands the work
// to PostgreSQL through Npgsql; kept in stubs/.
using System.Collections.Generic;
using Npgsql;

namespace System.Data.SqlClient
{
	/// <summary>
	/// Reads a command's result sets. A procedure with several result sets is a function returning
	/// SETOF refcursor: each cursor is fetched as the next result set, inside a transaction the reader
	/// opens (cursors live only that long) and commits when it is disposed.
	/// </summary>
	public sealed class SqlDataReader : IDisposable
	{
		private readonly NpgsqlConnection _connection;
		private readonly Queue<string> _cursors = new Queue<string>();
		private NpgsqlTransaction _transaction;
		private NpgsqlDataReader _reader;

		internal SqlDataReader(NpgsqlConnection connection, NpgsqlCommand command)
		{
			_connection = connection;
			try
			{
				_transaction = SqlException.Run(() => connection.BeginTransaction());
				command.Transaction = _transaction;
				_reader = SqlException.Run(() => command.ExecuteReader());
				if (_reader.FieldCount == 1 && _reader.GetDataTypeName(0) == "refcursor")
				{
					while (SqlException.Run(() => _reader.Read()))
					{
						_cursors.Enqueue(_reader.GetString(0));
					}
					_reader.Dispose();
					_reader = null;
					NextResult();
				}
			}
			catch
			{
				Close(false);
				throw;
			}
			finally
			{
				command.Dispose();
			}
		}

		public bool Read()
		{
			return SqlException.Run(() => _reader.Read());
		}

		public bool NextResult()
		{
			if (_cursors.Count == 0)
			{
				return SqlException.Run(() => _reader.NextResult());
			}
			if (_reader != null)
			{
				_reader.Dispose();
			}
			string cursor = _cursors.Dequeue();
			using (NpgsqlCommand fetch = new NpgsqlCommand("FETCH ALL FROM \"" + cursor.Replace("\"", "\"\"") + "\"", _connection, _transaction))
			{
				_reader = SqlException.Run(() => fetch.ExecuteReader());
			}
			return true;
		}

		public int GetInt32(int i)
		{
			return _reader.GetInt32(i);
		}

		public string GetString(int i)
		{
			return _reader.GetString(i);
		}

		public DateTime GetDateTime(int i)
		{
			return _reader.GetDateTime(i);
		}

		public bool GetBoolean(int i)
		{
			return _reader.GetBoolean(i);
		}

		public bool IsDBNull(int i)
		{
			return _reader.IsDBNull(i);
		}

		public void Dispose()
		{
			Close(true);
		}

		private void Close(bool commit)
		{
			if (_reader != null)
			{
				_reader.Dispose();
				_reader = null;
			}
			if (_transaction != null)
			{
				NpgsqlTransaction transaction = _transaction;
				_transaction = null;
				SqlException.Run(() => { if (commit) transaction.Commit(); else transaction.Rollback(); return 0; });
			}
		}
	}
}
