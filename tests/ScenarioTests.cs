/*
 * Tests ScenarioMaster, where a scenario is a master row with a ScenDesc name plus PerformanceData
 * rows per projection year. SaveNew fills the blank row and two years, then saves. Because
 * SaveMasterDetail returns only a bool, SaveNew finds the new ScenID by name in GetMasterKeyData.
 * A taken name or a scenario still used by a quotation makes the master throw the application
 * Exception type, whose message text is checked.
 */
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.VMGold;
using Xunit;
using AppException = Bralerio.AppServices.Exception.Exception;

namespace Backend.Tests
{
	public class ScenarioTests
	{
		private readonly ScenarioMaster master = new ScenarioMaster(StandIn.NewDataLib());

		/// <summary>Saves a new scenario with two performance years, as the screen fills a blank one.</summary>
		internal static int SaveNew(ScenarioMaster master, string name)
		{
			DataRow row = master.GetMasterRow(0);
			row["ScenDesc"] = name;
			row["ModiBy"] = 7;
			DataSet detail = master.GetDetailData(0);
			DataTable years = detail.Tables["PerformanceData"];
			// Year 1 has Equity 12.5 and Balanced 9, and year 2 has Equity 11 and Balanced 8.5, as
			// the update test reads back.
			years.Rows.Add(null, null, 1, 12.5m, 9m, 7m, (byte)RowStatus.New);
			years.Rows.Add(null, null, 2, 11m, 8.5m, 6.5m, (byte)RowStatus.New);
			Assert.True(master.SaveMasterDetail(row, detail));
			// Single needs the name to be unique; a repeated name is refused by the save, as the
			// taken-name test shows.
			return master.GetMasterKeyData("ScenDesc").Rows.Cast<DataRow>()
				.Where(r => (string)r["ScenDesc"] == name).Select(r => (int)r["ScenID"]).Single();
		}

		[Fact]
		public void SaveNewThenUpdate()
		{
			string name = StandIn.Unique("Bull ");
			int id = SaveNew(master, name);

			DataRow row = master.GetMasterRow(id);
			DataSet detail = master.GetDetailData(id);
			DataRow year2 = detail.Tables["PerformanceData"].Rows[1];
			year2["Equity"] = 14m;
			// Only year 2 is marked Modified, so after the save Equity reads 12.5 and 14 and
			// Balanced is unchanged.
			year2["RowStatus"] = (byte)RowStatus.Modified;
			row["ScenDesc"] = name + " v2";
			Assert.True(master.SaveMasterDetail(row, detail));

			Assert.Equal(name + " v2", master.GetMasterRow(id)["ScenDesc"]);
			DataTable years = master.GetDetailData(id).Tables["PerformanceData"];
			Assert.Equal(new[] { 12.5m, 14m }, years.Rows.Cast<DataRow>().Select(r => (decimal)r["Equity"]));
			Assert.Equal(new[] { 9m, 8.5m }, years.Rows.Cast<DataRow>().Select(r => (decimal)r["Balanced"]));
		}

		[Fact]
		public void TakenNameIsRefusedWithTheDatabaseMessage()
		{
			string name = StandIn.Unique("Bear ");
			SaveNew(master, name);

			// The second save of the same name throws with a message containing "already exists",
			// and only one scenario of that name is stored.
			AppException refused = Assert.Throws<AppException>(() => SaveNew(master, name));
			Assert.Contains("already exists", refused.Message);
			Assert.Equal(1L, StandIn.Scalar("SELECT count(*) FROM VMGold.dbo.UMScenMast WHERE ScenDesc = '" + name + "'"));
		}

		[Fact]
		public void LoadsRowsAndBlankRowForUnknownID()
		{
			int id = SaveNew(master, StandIn.Unique("Flat "));

			DataRow row = master.GetMasterRow(id);
			Assert.Equal(7, row["ModiBy"]);
			DataTable years = master.GetDetailData(id).Tables["PerformanceData"];
			Assert.Equal(new[] { 1, 2 }, years.Rows.Cast<DataRow>().Select(r => (int)r["ProjYear"]));
			// An unknown ID gives a row with ScenID DBNull rather than an exception.
			Assert.Equal(System.DBNull.Value, master.GetMasterRow(9999)["ScenID"]);
		}

		[Fact]
		public void KeysAreSortedByTheGivenColumn()
		{
			SaveNew(master, StandIn.Unique("zz "));
			SaveNew(master, StandIn.Unique("aa "));

			string[] names = master.GetMasterKeyData("ScenDesc").Rows.Cast<DataRow>().Select(r => (string)r["ScenDesc"]).ToArray();
			Assert.Equal(names.OrderBy(n => n, System.StringComparer.Ordinal), names);
			int[] ids = master.GetMasterKeyData("ScenID").Rows.Cast<DataRow>().Select(r => (int)r["ScenID"]).ToArray();
			Assert.Equal(ids.OrderBy(n => n), ids);
			// Rows come sorted by the column named; a blank column name gives the same order as
			// ScenID.
			Assert.Equal(ids, master.GetMasterKeyData(" ").Rows.Cast<DataRow>().Select(r => (int)r["ScenID"]));
		}

		[Fact]
		public void DeleteRemovesTheScenario()
		{
			int id = SaveNew(master, StandIn.Unique("Gone "));

			Assert.True(master.DeleteMasterDetail(id));

			Assert.Equal(System.DBNull.Value, master.GetMasterRow(id)["ScenID"]);
			Assert.Equal(0, master.GetDetailData(id).Tables["PerformanceData"].Rows.Count);
		}

		[Fact]
		public void DeleteOfAScenarioInUseIsRefusedWithTheDatabaseMessage()
		{
			int id = SaveNew(master, StandIn.Unique("Used "));
			QuotationMaster quotations = new QuotationMaster(StandIn.NewDataLib());
			DataRow quotation = quotations.GetMasterRow(0);
			quotation["QuotNumb"] = StandIn.Unique("Q");
			quotation["ScenID"] = id;
			// A quotation with no detail rows is enough to put the scenario in use.
			quotations.SaveMasterDetail(quotation, quotations.GetDetailData(0, 0));

			// The refused delete keeps the scenario, and the message contains "used".
			AppException refused = Assert.Throws<AppException>(() => master.DeleteMasterDetail(id));

			Assert.Contains("used", refused.Message);
			Assert.Equal(id, master.GetMasterRow(id)["ScenID"]);
		}
	}
}
