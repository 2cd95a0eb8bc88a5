/*
 * Tests the ULIP master (FreedomULIPMaster) and the dreams plan master (MagicPlanDreamzMaster).
 * Each quotation is saved, listed, loaded, saved again with changed, added and deleted rows,
 * checked for a duplicate number and deleted. Each class marks detail rows with its own RowStatus
 * members, such as ModifiedInGridView for ULIP cash flows and OldRowModified for dreams
 * objectives. Duplicate checks and lists stay within one quotation type. The dreams tests use a
 * scenario made by ScenarioTests.SaveNew to check that its performance years come back with the
 * quotation.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Xunit;

namespace Backend.Tests
{
	/// <summary>ULIP (type 2) and dreams plan (type 3) quotations.</summary>
	public class QuotationTypeTests
	{
		private readonly FreedomULIPMaster ulip = new FreedomULIPMaster(StandIn.NewDataLib());
		private readonly MagicPlanDreamzMaster dreamz = new MagicPlanDreamzMaster(StandIn.NewDataLib());

		/// <summary>The ULIP screen's blank quotation: every column the save reads.</summary>
		private static DataRow BlankUlipRow()
		{
			// ulip.GetMasterRow throws IndexOutOfRangeException for an unknown ID such as 999999,
			// so the blank row is built here by hand. Columns added by name alone are string
			// columns, so each value set below is held as a string, and the rest stay DBNull.
			DataTable table = new DataTable();
			foreach (string column in ("QuotID QuotNumb QuotDate CustName ModiBy Dob Age ModeOfPaym Term InveTerm InstAmou "
				+ "EquiEntrLoad BalaEntrLoad DebtEntrLoad InsuComp InsuProd SumAssu Premium RiskCovePC RiskCoverGrowPC "
				+ "IsGrowComp ApplyRiskGrowAt ScenID IsCovePage IsInveLoadBrea IsMarkScen IsInsuBeni IsFundReco IsGraph").Split(' '))
			{
				table.Columns.Add(column);
			}
			DataRow row = table.NewRow();
			row["QuotDate"] = new DateTime(2026, 4, 1);
			row["CustName"] = "Ravi Iyer";
			row["ModiBy"] = 2;
			row["Term"] = 15;
			row["SumAssu"] = 500000;
			row["InsuProd"] = "Wealth Plus";
			return row;
		}

		private int SaveNewUlip(string number)
		{
			DataRow row = BlankUlipRow();
			row["QuotNumb"] = number;
			DataSet detail = ulip.GetDetailData(0, 0);
			detail.Tables["InvestmentpatternData"].Rows.Add(null, null, 30, 45, 3, (byte)RowStatus.New);
			DataTable riders = detail.Tables["RiderData"];
			// The blank detail carries three rider rows. The first gets a sum and a year, the
			// third is removed, and the second is saved as loaded, so types 1 and 2 come back with
			// Sum 100000 and DBNull.
			Assert.Equal(3, riders.Rows.Count);
			riders.Rows[0]["Sum"] = 100000;
			riders.Rows[0]["Year Upto"] = 2040;
			riders.Rows.RemoveAt(2);
			// Two cash flows of 50000 and 55000, read back in this order from the Amount column.
			detail.Tables["CashFlowData"].Rows.Add(null, null, 1, 50000, (byte)RowStatus.New);
			detail.Tables["CashFlowData"].Rows.Add(null, null, 2, 55000, (byte)RowStatus.New);
			detail.Tables["EquityFundData"].Rows.Add(3, null, null, null, 1);
			return ulip.SaveMasterDetail(row, detail);
		}

		[Fact]
		public void UlipListsAndLoads()
		{
			string number = StandIn.Unique("U");
			int id = SaveNewUlip(number);

			Assert.Contains(id, ulip.GetData().Rows.Cast<DataRow>().Select(r => (int)r["QuotID"]));
			DataRow row = ulip.GetMasterRow(id);
			Assert.Equal(new object[] { number, "Ravi Iyer", 15, 500000, "Wealth Plus" },
				new[] { row["QuotNumb"], row["CustName"], row["Term"], row["SumAssu"], row["InsuProd"] });
			DataSet detail = ulip.GetDetailData(id, 0);
			Assert.Equal(new object[] { 3 }, StandIn.Column(detail.Tables["InvestmentpatternData"], "RiskAppeID"));
			Assert.Equal(new object[] { 3 }, StandIn.Column(detail.Tables["EquityFundData"], "FundID"));
			Assert.Equal(new object[] { 1, 2 }, StandIn.Column(detail.Tables["RiderData"], "RideType"));
			Assert.Equal(new object[] { 100000, DBNull.Value }, StandIn.Column(detail.Tables["RiderData"], "Sum"));
			Assert.Equal(new object[] { 50000, 55000 }, StandIn.Column(detail.Tables["CashFlowData"], "Amount"));
			// Unlike the dreams master, an unknown ID throws here instead of giving a blank row.
			Assert.Throws<IndexOutOfRangeException>(() => ulip.GetMasterRow(999999));
		}

		[Fact]
		public void UlipSavedAgainWithChangedAddedAndDeletedRows()
		{
			int id = SaveNewUlip(StandIn.Unique("U"));
			DataRow row = ulip.GetMasterRow(id);
			DataSet detail = ulip.GetDetailData(id, 0);
			DataTable cash = detail.Tables["CashFlowData"];
			cash.Rows[0]["Amount"] = 60000;
			// The first cash flow is changed to 60000, the second is deleted and a third of 70000
			// is added, leaving 60000 and 70000.
			cash.Rows[0]["RowStatus"] = (byte)RowStatus.ModifiedInGridView;
			cash.Rows[1]["RowStatus"] = (byte)RowStatus.DeletedInGridView;
			cash.Rows.Add(null, null, 3, 70000, (byte)RowStatus.AddedInGridView);
			// The rider row carries no status, yet its new Sum of 25000 is stored.
			detail.Tables["RiderData"].Rows[1]["Sum"] = 25000;
			row["Term"] = 20;

			Assert.Equal(id, ulip.SaveMasterDetail(row, detail));
			// A second save from the every-fund load keeps the ID, leaves one pattern row, and
			// keeps only the ticked fund 3.
			Assert.Equal(id, ulip.SaveMasterDetail(ulip.GetMasterRow(id), ulip.GetDetailData(QuotationTests.EveryFund(id), 0)));

			Assert.Equal(20, ulip.GetMasterRow(id)["Term"]);
			DataSet saved = ulip.GetDetailData(id, 0);
			Assert.Equal(new object[] { 60000, 70000 }, StandIn.Column(saved.Tables["CashFlowData"], "Amount"));
			Assert.Equal(new object[] { 100000, 25000 }, StandIn.Column(saved.Tables["RiderData"], "Sum"));
			Assert.Equal(new object[] { 3 }, StandIn.Column(saved.Tables["EquityFundData"], "FundID"));
			Assert.Single(saved.Tables["InvestmentpatternData"].Rows);
		}

		[Fact]
		public void UlipDeleteAndDuplicatesOfItsOwnType()
		{
			string number = StandIn.Unique("U");
			int id = SaveNewUlip(number);

			Assert.True(ulip.IsDupQuotation(number, 0));
			Assert.False(ulip.IsDupQuotation(number, id));
			// The ULIP number is not taken for QuotationMaster, and the ULIP quotation does not
			// appear in that master's list.
			Assert.False(new QuotationMaster(StandIn.NewDataLib()).IsDupQuotation(number, 0));
			Assert.DoesNotContain(id, new QuotationMaster(StandIn.NewDataLib()).GetData().Rows.Cast<DataRow>().Select(r => (int)r["QuotID"]));

			Assert.True(ulip.DeleteMasterDetail(id));

			Assert.DoesNotContain(id, ulip.GetData().Rows.Cast<DataRow>().Select(r => (int)r["QuotID"]));
			// The delete also removes the quotation's cash-flow and rider rows.
			Assert.Equal(0L, StandIn.Scalar("SELECT count(*) FROM VMGold.dbo.UMFRCashFlow WHERE QuotID = " + id));
			Assert.Equal(0L, StandIn.Scalar("SELECT count(*) FROM VMGold.dbo.UMFRRider WHERE QuotID = " + id));
		}

		private int SaveNewDreamz(string number, int scenID)
		{
			DataRow row = dreamz.GetMasterRow(0);
			row["QuotNumb"] = number;
			row["QuotDate"] = new DateTime(2026, 5, 1);
			row["CustName"] = "Meera Shah";
			row["ModiBy"] = 4;
			row["Age"] = 35;
			row["ScenID"] = scenID;
			row["MembID"] = 1;
			// The blank detail is loaded for the chosen scenario. The objectives have present
			// values 500000 and 2000000 and future values 700000 and 3500000, and a load returns
			// the future values unchanged in futuValu.
			DataSet detail = dreamz.GetDetailData(0, scenID);
			detail.Tables["InvestmentpatternData"].Rows.Add(null, null, 35, 50, 2, (byte)RowStatus.NewRow);
			DataTable objectives = detail.Tables["ObjectiveData"];
			objectives.Rows.Add(null, null, 1, 1, 2030, 2034, 500000m, 6m, 700000m, 90000m, "Anu", 8, "F", (byte)RowStatus.NewRow);
			objectives.Rows.Add(null, null, 2, 2, 2040, 2040, 2000000m, 6m, 3500000m, 60000m, null, null, null, (byte)RowStatus.NewRow);
			detail.Tables["BalancedFundData"].Rows.Add(8, null, null, null, 1);
			return dreamz.SaveMasterDetail(row, detail);
		}

		[Fact]
		public void DreamzListsAndLoadsWithScenarioAndRiskAppetites()
		{
			// The scenario is created first, so its two performance years, 1 and 2, can be checked
			// against the loaded PerformanceData and against GetScenarioDetail.
			int scenID = ScenarioTests.SaveNew(new ScenarioMaster(StandIn.NewDataLib()), StandIn.Unique("Dreamz "));
			string number = StandIn.Unique("D");
			int id = SaveNewDreamz(number, scenID);

			Assert.Contains(id, dreamz.GetData().Rows.Cast<DataRow>().Select(r => (int)r["QuotID"]));
			DataRow row = dreamz.GetMasterRow(id);
			Assert.Equal(new object[] { number, "Meera Shah", 35, scenID, 1 },
				new[] { row["QuotNumb"], row["CustName"], row["Age"], row["ScenID"], row["MembID"] });
			DBParameters parameters = new DBParameters();
			parameters.Add("QuotID", id);
			parameters.Add("IsCalledFrom", 0);
			// Loaded with IsCalledFrom 0, the detail also holds the customer row, three risk
			// appetites and the scenario's performance years.
			DataSet detail = dreamz.GetDetailData(parameters, scenID);
			Assert.Equal(new object[] { 2 }, StandIn.Column(detail.Tables["InvestmentpatternData"], "RiskAppeID"));
			Assert.Equal(new object[] { number }, StandIn.Column(detail.Tables["CustomerData"], "QuotNumb"));
			Assert.Equal(new object[] { 700000m, 3500000m }, StandIn.Column(detail.Tables["ObjectiveData"], "futuValu"));
			Assert.Equal(new object[] { 8 }, StandIn.Column(detail.Tables["BalancedFundData"], "FundID"));
			Assert.Equal(3, detail.Tables["RiskAppData"].Rows.Count);
			Assert.Equal(new object[] { 1, 2 }, StandIn.Column(detail.Tables["PerformanceData"], "ProjYear"));
			Assert.Equal(new object[] { 1, 2 }, StandIn.Column(dreamz.GetScenarioDetail(scenID), "ProjYear"));
			// An unknown ID gives a row with QuotID DBNull here, not an exception as for ULIP.
			Assert.Equal(DBNull.Value, dreamz.GetMasterRow(999999)["QuotID"]);
		}

		[Fact]
		public void DreamzSavedAgainWithChangedAddedAndDeletedObjectives()
		{
			int id = SaveNewDreamz(StandIn.Unique("D"), 1);
			DataRow row = dreamz.GetMasterRow(id);
			DataSet detail = dreamz.GetDetailData(id, 1);
			DataTable objectives = detail.Tables["ObjectiveData"];
			// Row 0's present value becomes 600000, row 1 is deleted and an objective of 100000 is
			// added, so presValu reads 600000 then 100000.
			objectives.Rows[0]["presValu"] = 600000m;
			objectives.Rows[0]["RowStatus"] = (byte)RowStatus.OldRowModified;
			objectives.Rows[1]["RowStatus"] = (byte)RowStatus.RowToDelete;
			objectives.Rows.Add(null, null, 3, 3, 2050, 2050, 100000m, 5m, 400000m, 10000m, null, null, null, (byte)RowStatus.NewRow);
			row["Age"] = 36;

			Assert.Equal(id, dreamz.SaveMasterDetail(row, detail));
			// Saving again from the every-fund load with scenario 1 must keep balanced fund 8 and
			// the single pattern row.
			Assert.Equal(id, dreamz.SaveMasterDetail(dreamz.GetMasterRow(id), dreamz.GetDetailData(QuotationTests.EveryFund(id), 1)));

			Assert.Equal(36, dreamz.GetMasterRow(id)["Age"]);
			DataSet saved = dreamz.GetDetailData(id, 1);
			Assert.Equal(new object[] { 600000m, 100000m }, StandIn.Column(saved.Tables["ObjectiveData"], "presValu"));
			Assert.Equal(new object[] { 8 }, StandIn.Column(saved.Tables["BalancedFundData"], "FundID"));
			Assert.Single(saved.Tables["InvestmentpatternData"].Rows);
		}

		[Fact]
		public void DreamzDeleteAndDuplicatesOfItsOwnType()
		{
			string number = StandIn.Unique("D");
			int id = SaveNewDreamz(number, 1);

			Assert.True(dreamz.IsDupQuotation(number, 0));
			Assert.False(dreamz.IsDupQuotation(number, id));
			// The dreams number is free for ULIP.
			Assert.False(ulip.IsDupQuotation(number, 0));

			Assert.True(dreamz.DeleteMasterDetail(id));

			Assert.DoesNotContain(id, dreamz.GetData().Rows.Cast<DataRow>().Select(r => (int)r["QuotID"]));
			// The quotation's objectives and recommended funds are removed along with it.
			Assert.Equal(0L, StandIn.Scalar("SELECT count(*) FROM VMGold.dbo.UMMPDObje WHERE QuotID = " + id));
			Assert.Equal(0L, StandIn.Scalar("SELECT count(*) FROM VMGold.dbo.UMPSRecoFund WHERE QuotID = " + id));
		}
	}
}
