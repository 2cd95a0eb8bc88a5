using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace Bralerio.Shared.DataAccess
{
	/// <summary>
	/// Holds the connection string and database provider, and runs commands for the data access
	/// classes over one connection that it opens on first use and again after Dispose.
	/// </summary>
	public class DataLib : IDisposable
	{
		private readonly DbProviderFactory provider;
		private readonly string connectionString;
		private readonly string dbInUse;
		private DbConnection connection = null;

		/// <summary>
		/// Creates the library for a provider (SqlClientFactory.Instance for SQL Server), its
		/// connection string and the database in use.
		/// </summary>
		public DataLib(DbProviderFactory provider, string connectionString, string dbInUse)
		{
			this.provider = provider;
			this.connectionString = connectionString;
			this.dbInUse = dbInUse;
		}

		/// <summary>The database in use, as handed in.</summary>
		public string DBInUse
		{
			get { return dbInUse; }
		}

		/// <summary>Gives the library's one connection, opened.</summary>
		public DbConnection GetConnection()
		{
			if (connection == null)
			{
				connection = provider.CreateConnection();
				connection.ConnectionString = connectionString;
			}
			if (connection.State != ConnectionState.Open)
			{
				connection.Open();
			}
			return connection;
		}

		public DataTable GetDataTable(string sql)
		{
			return GetDataTable((IDbTransaction)null, sql);
		}

		public DataTable GetDataTable(string sql, string tableName)
		{
			DataTable table = GetDataTable((IDbTransaction)null, sql);
			table.TableName = tableName;
			return table;
		}

		public DataTable GetDataTable(IDbTransaction trans, string sql)
		{
			DataTable table = new DataTable();
			Fill(trans, CommandType.Text, sql, null, adapter => adapter.Fill(table));
			return table;
		}

		public DataSet ExecuteDataset(CommandType commandType, string commandText, params IDbDataParameter[] parameters)
		{
			DataSet dataSet = new DataSet();
			Fill(null, commandType, commandText, parameters, adapter => adapter.Fill(dataSet));
			return dataSet;
		}

		public int ExecuteNonQuery(IDbTransaction trans, CommandType commandType, string commandText, params IDbDataParameter[] parameters)
		{
			return Run(trans, commandType, commandText, parameters, command => command.ExecuteNonQuery());
		}

		public int ExecuteNonQuery(CommandType commandType, string commandText, params IDbDataParameter[] parameters)
		{
			return ExecuteNonQuery(null, commandType, commandText, parameters);
		}

		/// <summary>The first column of the first row, or null when there is no row.</summary>
		public object ExecuteScalar(CommandType commandType, string commandText, params IDbDataParameter[] parameters)
		{
			return Run(null, commandType, commandText, parameters, command => command.ExecuteScalar());
		}

		/// <summary>Closes the connection; the next call opens it again.</summary>
		public void Dispose()
		{
			if (connection != null)
			{
				connection.Dispose();
				connection = null;
			}
		}

		private void Fill(IDbTransaction trans, CommandType commandType, string commandText,
			IDbDataParameter[] parameters, Action<DbDataAdapter> fill)
		{
			Run(trans, commandType, commandText, parameters, command =>
			{
				DbDataAdapter adapter = provider.CreateDataAdapter();
				adapter.SelectCommand = command;
				fill(adapter);
				return 0;
			});
		}

		private T Run<T>(IDbTransaction trans, CommandType commandType, string commandText,
			IDbDataParameter[] parameters, Func<DbCommand, T> run)
		{
			DbConnection conn = trans != null ? (DbConnection)trans.Connection : GetConnection();
			using (DbCommand command = conn.CreateCommand())
			{
				command.CommandType = commandType;
				command.CommandText = commandText;
				command.Transaction = (DbTransaction)trans;
				if (parameters != null)
				{
					foreach (IDbDataParameter parameter in parameters)
					{
						command.Parameters.Add(parameter);
					}
				}
				try
				{
					return run(command);
				}
				finally
				{
					// The callers reuse their parameter objects on later commands.
					command.Parameters.Clear();
				}
			}
		}
	}

	/// <summary>One named value handed in by the calling tier.</summary>
	public class DBParameter
	{
		public DBParameter(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }

		public object Value { get; set; }
	}

	/// <summary>The named values that the calling tier hands to a data access method.</summary>
	public class DBParameters
	{
		private readonly Dictionary<string, DBParameter> items = new Dictionary<string, DBParameter>();

		public void Add(string name, object value)
		{
			items[name] = new DBParameter(name, value);
		}

		public DBParameter Item(string name)
		{
			return items[name];
		}

		[IndexerName("Parameter")]
		public DBParameter this[string name]
		{
			get { return Item(name); }
		}
	}
}
