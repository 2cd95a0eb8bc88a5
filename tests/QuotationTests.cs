/*
 * Tests QuotationMaster against the database. A quotation is saved through SaveMasterDetail from
 * the blank row of GetMasterRow(0) and the empty tables of GetDetailData(0, 0). It is then read
 * back, changed, deleted or checked for a duplicate number. Detail tables with a RowStatus column
 * are changed row by row, while the fund tables carry no status and are stored as given on each
 * save. Tests make their own quotations under numbers from StandIn.Unique.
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
	public class QuotationTests
	{
		private readonly QuotationMaster master = new QuotationMaster(StandIn.NewDataLib());

		/// <summary>A new quotation with two income bands, two pattern rows and one fund per category.</summary>
		private int SaveNew(string number)
		{
			DataRow row = master.GetMasterRow(0);
			row["QuotNumb"] = number;
			row["QuotDate"] = new DateTime(2026, 3, 1);
			row["CustName"] = "Asha Rao";
			row["ModiBy"] = 3;
			row["PresAge"] = 30;
			row["RetiAge"] = 58;
			row["GrosInco"] = 900000;
			row["TaxRate"] = 20m;
			row["ScenID"] = 1;
			row["Graphs"] = 1;
			DataSet detail = master.GetDetailData(0, 0);
			// Income bands 30 to 40 and 41 to 58, with growth 8 and 5, read back in this order
			// from the Growth column. Each fund row starts with its FundID.
			detail.Tables["IncomeProjectionData"].Rows.Add(null, null, 30, 40, 8m, (byte)RowStatus.New);
			detail.Tables["IncomeProjectionData"].Rows.Add(null, null, 41, 58, 5m, (byte)RowStatus.New);
			detail.Tables["InvestmentpatternData"].Rows.Add(null, null, 30, 45, 3, (byte)RowStatus.New);
			detail.Tables["InvestmentpatternData"].Rows.Add(null, null, 46, 58, 1, (byte)RowStatus.New);
			detail.Tables["EquityFundData"].Rows.Add(1, null, null, null, 1);
			detail.Tables["DebtFundData"].Rows.Add(4, null, null, null, 1);
			detail.Tables["BalancedFundData"].Rows.Add(7, null, null, null, 1);
			// SaveMasterDetail returns the QuotID of the saved quotation.
			return master.SaveMasterDetail(row, detail);
		}

		[Fact]
		public void SavedQuotationIsListed()
		{
			string number = StandIn.Unique("Q");
			int id = SaveNew(number);

			DataRow listed = master.GetData().Rows.Cast<DataRow>().Single(r => (int)r["QuotID"] == id);
			Assert.Equal(number, listed["QuotNumb"]);
		}

		[Fact]
		public void SaveNewLoadsBackThenChangesSaveAgain()
		{
			string number = StandIn.Unique("Q");
			int id = SaveNew(number);

			DataRow row = master.GetMasterRow(id);
			Assert.Equal(new object[] { number, "Asha Rao", 30, 58, 900000, 20m, 1 },
				new[] { row["QuotNumb"], row["CustName"], row["PresAge"], row["RetiAge"], row["GrosInco"], row["TaxRate"], row["Graphs"] });
			DataSet detail = master.GetDetailData(id, 0);
			Assert.Equal(new object[] { 8m, 5m }, StandIn.Column(detail.Tables["IncomeProjectionData"], "Growth"));
			Assert.Equal(new object[] { 3, 1 }, StandIn.Column(detail.Tables["InvestmentpatternData"], "RiskAppeID"));
			Assert.Equal(new object[] { 1 }, StandIn.Column(detail.Tables["EquityFundData"], "FundID"));
			Assert.Equal(new object[] { 4 }, StandIn.Column(detail.Tables["DebtFundData"], "FundID"));
			Assert.Equal(new object[] { 7 }, StandIn.Column(detail.Tables["BalancedFundData"], "FundID"));

			DataRow band = detail.Tables["IncomeProjectionData"].Rows[0];
			band["Growth"] = 9.5m;
			// The first band is changed and the second pattern row is deleted, which leaves only
			// RiskAppeID 3.
			band["RowStatus"] = (byte)RowStatus.Modified;
			detail.Tables["InvestmentpatternData"].Rows[1]["RowStatus"] = (byte)RowStatus.Deleted;
			// The equity table is emptied and refilled without any status, and after the save only
			// fund 2 is stored for that category.
			detail.Tables["EquityFundData"].Rows.Clear();
			detail.Tables["EquityFundData"].Rows.Add(2, null, null, null, 1);
			row["CustName"] = "Asha R. Rao";
			Assert.Equal(id, master.SaveMasterDetail(row, detail));

			Assert.Equal("Asha R. Rao", master.GetMasterRow(id)["CustName"]);
			DataSet saved = master.GetDetailData(id, 0);
			Assert.Equal(new object[] { 9.5m, 5m }, StandIn.Column(saved.Tables["IncomeProjectionData"], "Growth"));
			Assert.Equal(new object[] { 3 }, StandIn.Column(saved.Tables["InvestmentpatternData"], "RiskAppeID"));
			Assert.Equal(new object[] { 2 }, StandIn.Column(saved.Tables["EquityFundData"], "FundID"));
			Assert.Equal(new object[] { 4 }, StandIn.Column(saved.Tables["DebtFundData"], "FundID"));

			// Loaded and saved unchanged, nothing changes (funds are stored again under new RecoIDs).
			Assert.Equal(id, master.SaveMasterDetail(master.GetMasterRow(id), master.GetDetailData(id, 0)));
			DataSet again = master.GetDetailData(id, 0);
			// saved was loaded before this unchanged save. Each table is compared row by row as
			// "|"-joined values, with RecoID dropped from both copies because it changes on every
			// save.
			foreach (DataTable table in saved.Tables)
			{
				if (table.Columns.Contains("RecoID"))
				{
					table.Columns.Remove("RecoID");
					again.Tables[table.TableName].Columns.Remove("RecoID");
				}
				Assert.Equal(table.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)),
					again.Tables[table.TableName].Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
			}
		}

		/// <summary>What a screen that lists every fund of each category, ticking the quotation's own, loads with.</summary>
		internal static DBParameters EveryFund(int id)
		{
			DBParameters parameters = new DBParameters();
			parameters.Add("QuotID", id);
			parameters.Add("IsCalledFrom", 1);
			return parameters;
		}

		[Fact]
		public void LoadsWithParametersFromAScreenListingEveryFundOfTheCategory()
		{
			int id = SaveNew(StandIn.Unique("Q"));

			// With IsCalledFrom 1 the load lists every equity fund, 1 to 3. The quotation's own
			// fund 1 has Select 1 and the others 0, and the ticked fund keeps its stored RecoID.
			DataSet detail = master.GetDetailData(EveryFund(id), 0);

			Assert.Equal(2, detail.Tables["IncomeProjectionData"].Rows.Count);
			DataTable equity = detail.Tables["EquityFundData"];
			Assert.Equal(new object[] { 1, 2, 3 }, StandIn.Column(equity, "FundID"));
			Assert.Equal(new object[] { 1, 0, 0 }, StandIn.Column(equity, "Select"));
			Assert.Equal(StandIn.Column(master.GetDetailData(id, 0).Tables["EquityFundData"], "RecoID")[0], equity.Rows[0]["RecoID"]);

			// Saved back as loaded, only the ticked fund stays recommended.
			Assert.Equal(id, master.SaveMasterDetail(master.GetMasterRow(id), detail));
			Assert.Equal(new object[] { 1 }, StandIn.Column(master.GetDetailData(id, 0).Tables["EquityFundData"], "FundID"));
		}

		[Fact]
		public void FailedSaveLeavesNothing()
		{
			string number = StandIn.Unique("Q");
			DataRow row = master.GetMasterRow(0);
			row["QuotNumb"] = number;
			DataSet detail = master.GetDetailData(0, 0);
			// Without the InvestmentpatternData table the save throws, and no master row with the
			// number may be left behind.
			detail.Tables.Remove("InvestmentpatternData");

			Assert.ThrowsAny<Exception>(() => master.SaveMasterDetail(row, detail));

			Assert.Null(StandIn.Scalar("SELECT QuotID FROM VMGold.dbo.UMPSQuotMast WHERE QuotNumb = '" + number + "'"));
		}

		[Fact]
		public void DeleteRemovesTheQuotationAndItsDetails()
		{
			int id = SaveNew(StandIn.Unique("Q"));

			Assert.True(master.DeleteMasterDetail(id));

			// For a deleted ID, GetMasterRow gives a row with QuotID DBNull, and every detail
			// table loads empty.
			Assert.Equal(DBNull.Value, master.GetMasterRow(id)["QuotID"]);
			Assert.All(master.GetDetailData(id, 0).Tables.Cast<DataTable>(), table => Assert.Empty(table.Rows));
		}

		[Fact]
		public void DuplicateNumberIsAnotherQuotationsOfTheSameType()
		{
			string number = StandIn.Unique("Q");
			int id = SaveNew(number);

			// The number is taken for a new quotation (ID 0) but not for the quotation that holds
			// it, and an unused number is free.
			Assert.True(master.IsDupQuotation(number, 0));
			Assert.False(master.IsDupQuotation(number, id));
			Assert.False(master.IsDupQuotation(StandIn.Unique("Q"), 0));
		}
	}
}
