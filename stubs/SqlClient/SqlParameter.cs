// Part of the stand-in for SQL Server and its client (System.Data.SqlClient), which hands the work
// to PostgreSQL through Npgsql; kept in stubs/.
using System.Collections.Generic;
using Npgsql;
using NpgsqlTypes;

namespace System.Data.SqlClient
{
	/// <summary>
	/// A command's parameters, in the order they were added.
	/// </summary>
	public sealed class SqlParameterCollection
	{
		private readonly List<SqlParameter> _parameters = new List<SqlParameter>();

		public SqlParameter Add(string parameterName, SqlDbType sqlDbType)
		{
			return Add(parameterName, sqlDbType, 0);
		}

		public SqlParameter Add(string parameterName, SqlDbType sqlDbType, int size)
		{
			SqlParameter parameter = new SqlParameter(parameterName, sqlDbType, size);
			_parameters.Add(parameter);
			return parameter;
		}

		public SqlParameter this[string parameterName]
		{
			get
			{
				SqlParameter found = _parameters.Find(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
				if (found == null)
				{
					throw new IndexOutOfRangeException("An SqlParameter with ParameterName '" + parameterName + "' is not contained by this SqlParameterCollection.");
				}
				return found;
			}
		}

		internal List<SqlParameter> Items
		{
			get { return _parameters; }
		}
	}

	/// <summary>
	/// A typed parameter value.
	/// </summary>
	public sealed class SqlParameter
	{
		internal SqlParameter(string parameterName, SqlDbType sqlDbType, int size)
		{
			ParameterName = parameterName;
			SqlDbType = sqlDbType;
			Size = size;
		}

		internal string ParameterName { get; private set; }

		internal SqlDbType SqlDbType { get; private set; }

		internal int Size { get; private set; }

		public object Value { get; set; }

		/// <summary>
		/// This parameter for Npgsql under the given name: typed from its SqlDbType, strings cut to
		/// its size as SQL Server's client does, enum values as their names, DBNull as NULL.
		/// </summary>
		internal NpgsqlParameter ToNpgsql(string name)
		{
			object value = Value;
			NpgsqlDbType type;
			switch (SqlDbType)
			{
				case SqlDbType.Bit: type = NpgsqlDbType.Boolean; break;
				case SqlDbType.DateTime: type = NpgsqlDbType.Timestamp; break;
				case SqlDbType.Int: type = NpgsqlDbType.Integer; break;
				case SqlDbType.NText: type = NpgsqlDbType.Text; break;
				default: type = NpgsqlDbType.Varchar; break;
			}
			if (value is Enum)
			{
				value = value.ToString();
			}
			else if (type == NpgsqlDbType.Integer && value != DBNull.Value)
			{
				value = Convert.ToInt32(value);
			}
			NpgsqlParameter parameter = new NpgsqlParameter(name, type);
			parameter.Value = value;
			if (Size > 0 && type == NpgsqlDbType.Varchar)
			{
				parameter.Size = Size;
			}
			return parameter;
		}
	}
}
