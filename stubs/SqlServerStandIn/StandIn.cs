// SQL Server stand-in: a small ADO.NET provider whose connection wraps an NpgsqlConnection and whose
// command translates the calls the data-access layer sends to SQL Server (stored procedures with
// SqlParameter objects, "Execute name args" text, plain SELECT/DELETE) into PostgreSQL calls of the
// functions in db/VMGold.sql. It stands in for SQL Server where SQL Server cannot run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
	/// <summary>The stand-in's provider factory, handed to DataLib in place of SqlClientFactory.</summary>
	public sealed class StandInFactory : DbProviderFactory
	{
		public static readonly StandInFactory Instance = new StandInFactory();

		public override DbConnection CreateConnection() { return new StandInConnection(); }
		public override DbCommand CreateCommand() { return new StandInCommand(); }
		public override DbDataAdapter CreateDataAdapter() { return new StandInDataAdapter(); }
	}

	public sealed class StandInDataAdapter : DbDataAdapter
	{
	}

	public sealed class StandInConnection : DbConnection
	{
		internal readonly NpgsqlConnection Inner = new NpgsqlConnection();
		internal StandInTransaction Active;

		public override string ConnectionString
		{
			get { return Inner.ConnectionString; }
			set { Inner.ConnectionString = value; }
		}
		public override string Database { get { return Inner.Database; } }
		public override string DataSource { get { return Inner.DataSource; } }
		public override string ServerVersion { get { return Inner.ServerVersion; } }
		public override ConnectionState State { get { return Inner.State; } }
		public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
		public override void Open() { Inner.Open(); }
		public override void Close() { Active = null; Inner.Close(); }
		protected override DbCommand CreateDbCommand() { return new StandInCommand { Connection = this }; }

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			Active = new StandInTransaction(this, Inner.BeginTransaction(isolationLevel));
			return Active;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) { Active = null; Inner.Dispose(); }
			base.Dispose(disposing);
		}
	}

	public sealed class StandInTransaction : DbTransaction
	{
		private readonly StandInConnection connection;
		internal readonly NpgsqlTransaction Inner;

		internal StandInTransaction(StandInConnection connection, NpgsqlTransaction inner)
		{
			this.connection = connection;
			Inner = inner;
		}

		protected override DbConnection DbConnection { get { return connection; } }
		public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
		public override void Commit() { Inner.Commit(); End(); }
		public override void Rollback() { Inner.Rollback(); End(); }

		protected override void Dispose(bool disposing)
		{
			if (disposing) { Inner.Dispose(); End(); }
			base.Dispose(disposing);
		}

		private void End()
		{
			if (connection.Active == this) connection.Active = null;
		}
	}

	/// <summary>Holds the parameter objects the caller builds (SqlParameter).</summary>
	public sealed class StandInParameterCollection : DbParameterCollection
	{
		private readonly List<DbParameter> items = new List<DbParameter>();

		public override int Count { get { return items.Count; } }
		public override object SyncRoot { get { return ((ICollection)items).SyncRoot; } }
		public override int Add(object value) { items.Add((DbParameter)value); return items.Count - 1; }
		public override void AddRange(Array values) { foreach (object value in values) Add(value); }
		public override void Clear() { items.Clear(); }
		public override bool Contains(object value) { return items.Contains((DbParameter)value); }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
		public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		public override int IndexOf(object value) { return items.IndexOf((DbParameter)value); }
		public override int IndexOf(string parameterName) { return items.FindIndex(p => p.ParameterName == parameterName); }
		public override void Insert(int index, object value) { items.Insert(index, (DbParameter)value); }
		public override void Remove(object value) { items.Remove((DbParameter)value); }
		public override void RemoveAt(int index) { items.RemoveAt(index); }
		public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
		protected override DbParameter GetParameter(int index) { return items[index]; }
		protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
		protected override void SetParameter(int index, DbParameter value) { items[index] = value; }
		protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = value; }
	}

	public sealed class StandInCommand : DbCommand
	{
		private static readonly Regex ProcedureCall = new Regex(
			@"^\s*(?:exec(?:ute)?\s+)?((?:\[?\w+\]?\.){2}\[?\w+\]?)(?:\s+(.*))?$",
			RegexOptions.IgnoreCase | RegexOptions.Singleline);

		private readonly StandInParameterCollection parameters = new StandInParameterCollection();

		public override string CommandText { get; set; }
		/// <summary>
		/// The timeout is only stored, and Run never reads it, so a command here has no time limit;
		/// SqlCommand stops waiting after CommandTimeout seconds, 30 by default.
		/// </summary>
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		public override bool DesignTimeVisible { get; set; }
		protected override DbConnection DbConnection { get; set; }
		protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
		protected override DbTransaction DbTransaction { get; set; }
		/// <summary>
		/// Cancel and Prepare do nothing here, unlike SqlCommand, whose Cancel tries to stop a
		/// running command and whose Prepare prepares the statement on the server.
		/// </summary>
		public override void Cancel() { }
		public override void Prepare() { }
		protected override DbParameter CreateDbParameter() { return new SqlParameter(); }

		/// <summary>The rows changed, where the procedure reports them in a column rowcount.</summary>
		public override int ExecuteNonQuery()
		{
			int affected;
			List<DataTable> tables = Run(out affected);
			// SqlCommand returns the rows affected, but here a single one-row result with a
			// rowcount column gives that column's value instead; any other result gives the
			// reader's RecordsAffected.
			if (tables.Count == 1 && tables[0].Rows.Count == 1 && tables[0].Columns.Contains("rowcount"))
			{
				return Convert.ToInt32(tables[0].Rows[0]["rowcount"]);
			}
			return affected;
		}

		public override object ExecuteScalar()
		{
			int affected;
			List<DataTable> tables = Run(out affected);
			if (tables.Count == 0 || tables[0].Rows.Count == 0 || tables[0].Columns.Count == 0) return null;
			return tables[0].Rows[0][0];
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			int affected;
			return new DataTableReader(Run(out affected).ToArray());
		}

		/// <summary>Runs the translated command and gives every result set as a table.</summary>
		private List<DataTable> Run(out int affected)
		{
			StandInConnection connection = (StandInConnection)Connection;
			StandInTransaction own = null;
			// SqlCommand throws InvalidOperationException for a command with no Transaction on a
			// connection that has one pending, but here such a command just runs inside that
			// transaction. A command with neither gets its own transaction, committed after
			// results and outputs are read, which SqlClient does not do.
			if (Transaction == null && connection.Active == null)
			{
				// Cursors of multi-result procedures only live inside a transaction.
				own = (StandInTransaction)connection.BeginTransaction();
			}
			try
			{
				List<DataTable> tables = new List<DataTable>();
				using (NpgsqlCommand command = Translate(connection.Inner))
				using (NpgsqlDataReader reader = command.ExecuteReader())
				{
					do
					{
						tables.Add(Load(reader));
					} while (reader.NextResult());
					affected = reader.RecordsAffected;
				}
				tables = FetchCursors(connection.Inner, tables);
				SetOutputs(tables);
				if (own != null) own.Commit();
				return tables;
			}
			finally
			{
				if (own != null) own.Dispose();
			}
		}

		private NpgsqlCommand Translate(NpgsqlConnection connection)
		{
			NpgsqlCommand command = new NpgsqlCommand { Connection = connection };
			List<DbParameter> given = parameters.Cast<DbParameter>().ToList();
			string text = CommandText.Trim();
			if (CommandType == CommandType.StoredProcedure)
			{
				StringBuilder call = new StringBuilder("SELECT * FROM " + text.Replace("[", "").Replace("]", "") + "(");
				for (int i = 0; i < given.Count; i++)
				{
					SqlParameter parameter = (SqlParameter)given[i];
					string name = parameter.ParameterName.TrimStart('@').ToLowerInvariant();
					call.Append(i > 0 ? ", " : "").Append('"').Append(name).Append("\" => @p").Append(i)
						.Append("::").Append(TypeName(parameter.SqlDbType));
					command.Parameters.Add(ToNpgsql("p" + i, parameter));
				}
				command.CommandText = call.Append(")").ToString();
				return command;
			}
			Match match = ProcedureCall.Match(text);
			command.CommandText = match.Success
				? "SELECT * FROM " + match.Groups[1].Value.Replace("[", "").Replace("]", "") + "(" + PlainLiterals(match.Groups[2].Value) + ")"
				: text;
			foreach (DbParameter parameter in given)
			{
				command.Parameters.Add(ToNpgsql(parameter.ParameterName.TrimStart('@'), (SqlParameter)parameter));
			}
			return command;
		}

		/// <summary>N'…' becomes '…'; everything else passes through.</summary>
		private static string PlainLiterals(string args)
		{
			StringBuilder result = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < args.Length; i++)
			{
				char c = args[i];
				if (!quoted && (c == 'N' || c == 'n') && i + 1 < args.Length && args[i + 1] == '\''
					&& (i == 0 || !char.IsLetterOrDigit(args[i - 1]) && args[i - 1] != '_'))
				{
					continue;
				}
				if (c == '\'') quoted = !quoted;
				result.Append(c);
			}
			return result.ToString();
		}

		private static string TypeName(SqlDbType type)
		{
			switch (type)
			{
				case SqlDbType.Int: return "integer";
				case SqlDbType.TinyInt:
				case SqlDbType.SmallInt: return "smallint";
				case SqlDbType.BigInt: return "bigint";
				case SqlDbType.Bit: return "boolean";
				case SqlDbType.Decimal:
				case SqlDbType.Money:
				case SqlDbType.SmallMoney: return "numeric";
				case SqlDbType.Float:
				case SqlDbType.Real: return "double precision";
				case SqlDbType.Date:
				case SqlDbType.DateTime:
				case SqlDbType.DateTime2:
				case SqlDbType.SmallDateTime: return "timestamp";
				default: return "text";
			}
		}

		private static NpgsqlParameter ToNpgsql(string name, SqlParameter parameter)
		{
			object value = parameter.Value;
			NpgsqlDbType type;
			Type clrType;
			switch (TypeName(parameter.SqlDbType))
			{
				case "integer": type = NpgsqlDbType.Integer; clrType = typeof(int); break;
				case "smallint": type = NpgsqlDbType.Smallint; clrType = typeof(short); break;
				case "bigint": type = NpgsqlDbType.Bigint; clrType = typeof(long); break;
				case "boolean": type = NpgsqlDbType.Boolean; clrType = typeof(bool); break;
				case "numeric": type = NpgsqlDbType.Numeric; clrType = typeof(decimal); break;
				case "double precision": type = NpgsqlDbType.Double; clrType = typeof(double); break;
				case "timestamp": type = NpgsqlDbType.Timestamp; clrType = typeof(DateTime); break;
				default: type = NpgsqlDbType.Text; clrType = typeof(string); break;
			}
			if (value == null || value == DBNull.Value)
			{
				// Untyped, as SQL Server takes a null for a parameter of any type.
				return new NpgsqlParameter(name, DBNull.Value);
			}
			value = Convert.ChangeType(value, clrType);
			if (value is DateTime) value = DateTime.SpecifyKind((DateTime)value, DateTimeKind.Unspecified);
			// As SqlClient does, a string longer than the parameter's size is cut to it.
			if (value is string && parameter.Size > 0 && ((string)value).Length > parameter.Size)
			{
				value = ((string)value).Substring(0, parameter.Size);
			}
			return new NpgsqlParameter(name, type) { Value = value };
		}

		private static DataTable Load(NpgsqlDataReader reader)
		{
			DataTable table = new DataTable();
			for (int i = 0; i < reader.FieldCount; i++)
			{
				DataColumn column = table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
				column.Caption = reader.GetDataTypeName(i);
			}
			object[] values = new object[reader.FieldCount];
			while (reader.Read())
			{
				reader.GetValues(values);
				table.Rows.Add(values);
			}
			return table;
		}

		/// <summary>A function that returns SETOF refcursor gives the sets its cursors hold.</summary>
		private List<DataTable> FetchCursors(NpgsqlConnection connection, List<DataTable> tables)
		{
			if (tables.Count != 1 || tables[0].Columns.Count != 1 || tables[0].Columns[0].Caption != "refcursor")
			{
				return tables;
			}
			List<DataTable> fetched = new List<DataTable>();
			foreach (DataRow row in tables[0].Rows)
			{
				using (NpgsqlCommand fetch = new NpgsqlCommand("FETCH ALL FROM \"" + ((string)row[0]).Replace("\"", "\"\"") + "\"", connection))
				using (NpgsqlDataReader reader = fetch.ExecuteReader())
				{
					fetched.Add(Load(reader));
				}
			}
			return fetched;
		}

		/// <summary>Output parameters take the same-named columns of the first row.</summary>
		private void SetOutputs(List<DataTable> tables)
		{
			// Output and return-value parameters are filled from the first result row's columns of
			// the same name, not from procedure OUTPUT or RETURN values as in SqlClient. A
			// parameter with no matching column keeps the value it had.
			foreach (DbParameter parameter in parameters)
			{
				if (parameter.Direction == ParameterDirection.Input) continue;
				string name = parameter.ParameterName.TrimStart('@');
				if (tables.Count > 0 && tables[0].Rows.Count > 0 && tables[0].Columns.Contains(name))
				{
					parameter.Value = tables[0].Rows[0][name];
				}
			}
		}
	}
}
