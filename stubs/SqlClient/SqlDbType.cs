// Part of the stand-in for SQL Server and its client (System.Data.SqlClient), which hands the work
// to PostgreSQL through Npgsql; kept in stubs/.
namespace System.Data
{
	/// <summary>
	/// The parameter types the data code declares, with SQL Server's values; SqlCommand sends each
	/// as the PostgreSQL type of the same meaning.
	/// </summary>
	public enum SqlDbType
	{
		Bit = 2,
		DateTime = 4,
		Int = 8,
		NText = 11,
		NVarChar = 12
	}

	/// <summary>
	/// How SqlCommand reads its text: a batch of SQL, or the name of a stored procedure.
	/// </summary>
	public enum CommandType
	{
		Text = 1,
		StoredProcedure = 4
	}
}
