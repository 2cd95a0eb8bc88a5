using System;
using System.Data;
using System.Linq;
using Bralerio.Shared.DataAccess;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
	/// <summary>The DataLib the business tier would make, on the SQL Server stand-in.</summary>
	internal static class StandIn
	{
		internal static DataLib NewDataLib()
		{
			string connectionString = Environment.GetEnvironmentVariable("VMGOLD_STANDIN");
			Assert.False(string.IsNullOrEmpty(connectionString),
				"VMGOLD_STANDIN is not set: run the tests through stubs/SqlServerStandIn/with-standin.sh");
			return new DataLib(StandInFactory.Instance, connectionString, "VMGold");
		}

		/// <summary>Runs SQL on the database to check what a call wrote.</summary>
		internal static object Scalar(string sql)
		{
			using (DataLib dataLib = NewDataLib())
			{
				return dataLib.ExecuteScalar(CommandType.Text, sql);
			}
		}

		internal static object[] Column(DataTable table, string column)
		{
			return table.Rows.Cast<DataRow>().Select(r => r[column]).ToArray();
		}

		internal static string Unique(string prefix)
		{
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 6);
		}
	}
}
