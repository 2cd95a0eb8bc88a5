/*
 * Builds a DataLib from StandInFactory with the connection string taken from the VMGOLD_STANDIN
 * environment variable. It fills the master row and PerformanceData table returned for key 0 and
 * saves both in one SaveMasterDetail call. Then it lists every scenario by ScenDesc, reloading
 * each one's row and years.
 */
using System;
using System.Data;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using SqlServerStandIn;

// Saves a scenario with two performance years through ScenarioMaster on the SQL Server stand-in,
// loads it back and prints it.
DataLib dataLib = new DataLib(StandInFactory.Instance, Environment.GetEnvironmentVariable("VMGOLD_STANDIN"), "VMGold");
ScenarioMaster scenarios = new ScenarioMaster(dataLib);

DataRow scenario = scenarios.GetMasterRow(0);
scenario["ScenDesc"] = "Steady growth";
scenario["ModiBy"] = 1;
DataSet performance = scenarios.GetDetailData(0);
// Each year row is added by position, and its last value marks it RowStatus.New, cast to byte
// because byte is the enum's underlying type.
performance.Tables["PerformanceData"].Rows.Add(null, null, 1, 12m, 9m, 7m, (byte)RowStatus.New);
performance.Tables["PerformanceData"].Rows.Add(null, null, 2, 11m, 8.5m, 6.5m, (byte)RowStatus.New);
scenarios.SaveMasterDetail(scenario, performance);

// The loop lists every scenario the key table holds, not only the one just saved.
foreach (DataRow key in scenarios.GetMasterKeyData("ScenDesc").Rows)
{
	int id = Convert.ToInt32(key["ScenID"]);
	Console.WriteLine("Scenario {0}: {1}", id, scenarios.GetMasterRow(id)["ScenDesc"]);
	foreach (DataRow year in scenarios.GetDetailData(id).Tables["PerformanceData"].Rows)
	{
		Console.WriteLine("  year {0}: equity {1}%, balanced {2}%, debt {3}%",
			year["ProjYear"], year["Equity"], year["Balanced"], year["Debt"]);
	}
}
