// Part of the stand-in for SQL Server and its client (System.Data.SqlClient), which hands the work
// to PostgreSQL through Npgsql; kept in stubs/.
using System.Collections.Generic;
using Npgsql;

namespace System.Data.SqlClient
{
	/// <summary>
	/// An error from the server or the connection, numbered as SQL Server numbers it.
	/// </summary>
	public sealed class SqlException : Exception
	{
		// PostgreSQL's SQLSTATE to SQL Server's error number, for the errors callers tell apart.
		private static readonly Dictionary<string, int> Numbers = new Dictionary<string, int>
		{
			{ "42P04", 1801 }	// duplicate_database: "Database '...' already exists."
		};

		// SQL Server's number for an error that carries no catalogued number.
		private const int OtherError = 50000;

		private readonly int _number;

		private SqlException(string message, int number, Exception inner) : base(message, inner)
		{
			_number = number;
		}

		public int Number
		{
			get { return _number; }
		}

		internal static SqlException From(NpgsqlException e)
		{
			PostgresException pe = e as PostgresException;
			int number;
			if (pe == null || !Numbers.TryGetValue(pe.SqlState, out number))
			{
				number = OtherError;
			}
			return new SqlException(pe != null ? pe.SqlState + ": " + pe.MessageText : e.Message, number, e);
		}

		/// <summary>
		/// SQL Server's error 201: a stored procedure called without one of its parameters.
		/// </summary>
		internal static SqlException NotSupplied(string procedure, string parameterName)
		{
			return new SqlException("Procedure or function '" + procedure + "' expects parameter '" + parameterName + "', which was not supplied.", 201, null);
		}

		/// <summary>
		/// Runs an Npgsql call, turning its errors into SqlException.
		/// </summary>
		internal static T Run<T>(Func<T> call)
		{
			try
			{
				return call();
			}
			catch (NpgsqlException e)
			{
				throw From(e);
			}
		}
	}
}
