using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Xunit;

namespace Backend.Tests
{
	public class WithdrawalPlanTests
	{
		private readonly CustomizedWithdrawalPlanMaster master = new CustomizedWithdrawalPlanMaster(StandIn.NewDataLib());

		/// <summary>
		/// GetMasterRow(0) and GetDetailData(0, 0) give a blank master row and an empty rules table
		/// for a new plan.
		/// </summary>
		private int SaveNew(string number)
		{
			DataRow plan = master.GetMasterRow(0);
			plan["CWPProposalNo"] = number;
			plan["CWPDATE"] = new DateTime(2026, 9, 1);
			plan["CustName"] = "Asha Rao";
			plan["FundValue"] = 1200000m;
			plan["InvestMode"] = "M";
			plan["IsAutoReedeme"] = true;
			DataSet rules = master.GetDetailData(0, 0);
			// Values are positional: PoliKey, withdrawal date and quotation number are the third
			// to fifth cells, which Rules reads back, followed by the status.
			rules.Tables["WithDrawalRulesData"].Rows.Add(null, null, 1, "2027-01-01", "Q1", (byte)RowStatus.New);
			rules.Tables["WithDrawalRulesData"].Rows.Add(null, null, 2, "2028-01-01", "Q2", (byte)RowStatus.New);
			return master.SaveMasterDetail(plan, rules);
		}

		/// <summary>
		/// Each rule becomes "PoliKey@date/quotation", in table order, e.g. "1@2027-01-01/Q1".
		/// </summary>
		private string[] Rules(int id)
		{
			return master.GetDetailData(id, 0).Tables["WithDrawalRulesData"].Rows.Cast<DataRow>()
				.Select(r => r["PoliKey"] + "@" + r["Withdrawal Date"] + "/" + r["Quotation No"]).ToArray();
		}

		[Fact]
		public void PlansAreListedAndLoadWithTheirRules()
		{
			string number = StandIn.Unique("W");
			int id = SaveNew(number);

			Assert.Contains(number, master.GetData().Rows.Cast<DataRow>().Select(r => (string)r["CWPProposalNo"]));
			Assert.Equal(new object[] { id }, master.GetScenarioDetail(id).Rows.Cast<DataRow>().Select(r => r["CWPID"]).ToArray());
			DataRow plan = master.GetMasterRow(id);
			Assert.Equal(new object[] { number, 1200000m, true }, new[] { plan["CWPProposalNo"], plan["FundValue"], plan["IsAutoReedeme"] });
			Assert.Equal(new[] { "1@2027-01-01/Q1", "2@2028-01-01/Q2" }, Rules(id));
		}

		[Fact]
		public void SavedAgainChangedAddedAndUnchanged()
		{
			int id = SaveNew(StandIn.Unique("W"));
			DataRow plan = master.GetMasterRow(id);
			DataSet rules = master.GetDetailData(id, 0);
			DataTable table = rules.Tables["WithDrawalRulesData"];
			table.Rows[1]["Withdrawal Date"] = "2029-01-01";
			// Marked Edit so the save updates this row.
			table.Rows[1]["RowStatus"] = (byte)RowStatus.Edit;
			table.Rows.Add(null, null, 3, "2030-01-01", "Q3", (byte)RowStatus.New);
			plan["CustName"] = "Asha R. Rao";

			Assert.Equal(id, master.SaveMasterDetail(plan, rules));
			// Saving freshly loaded rows with nothing changed must neither duplicate nor drop a
			// rule.
			Assert.Equal(id, master.SaveMasterDetail(master.GetMasterRow(id), master.GetDetailData(id, 0)));

			Assert.Equal("Asha R. Rao", master.GetMasterRow(id)["CustName"]);
			Assert.Equal(new[] { "1@2027-01-01/Q1", "2@2029-01-01/Q2", "3@2030-01-01/Q3" }, Rules(id));
		}

		/// <summary>
		/// Asks GetDetailData in mode 1 for processed withdrawals of process 1 from January to June
		/// 2026, filtered by the where clause. currentPage counts from 1.
		/// </summary>
		private DataTable Page(string where, int pageSize, int currentPage)
		{
			DBParameters parameters = new DBParameters();
			parameters.Add("CWPProcessID", 1);
			parameters.Add("FromDate", new DateTime(2026, 1, 1));
			parameters.Add("ToDate", new DateTime(2026, 6, 30));
			parameters.Add("pageSize", pageSize);
			parameters.Add("currentPage", currentPage);
			parameters.Add("WhereClause", where);
			return master.GetDetailData(parameters, 1).Tables[0];
		}

		[Fact]
		public void ProcessedWithdrawalsArePagedInTheRangeAndClause()
		{
			DataTable all = Page("", 10, 1);
			// All six seeded rows fit on page 1 at size 10; the process id comes back as a long.
			Assert.Equal(6, all.Rows.Count);
			Assert.All(all.Rows.Cast<DataRow>(), r => Assert.Equal(1L, r["CWPProcessID"]));

			// At size 2, page 2 holds the third and fourth Done rows, dated April and May.
			DataTable done = Page("Status = 'Done'", 2, 2);
			Assert.Equal(new object[] { new DateTime(2026, 4, 5), new DateTime(2026, 5, 5) },
				done.Rows.Cast<DataRow>().Select(r => r["ProcessDate"]).ToArray());
		}

		[Fact]
		public void DuplicateProposalAndDelete()
		{
			string number = StandIn.Unique("W");
			int id = SaveNew(number);

			Assert.True(master.IsDupQuotation(number, 0));
			Assert.False(master.IsDupQuotation(number, id));

			Assert.True(master.DeleteMasterDetail(id));

			Assert.DoesNotContain(number, master.GetData().Rows.Cast<DataRow>().Select(r => (string)r["CWPProposalNo"]));
			// Deleting the plan also removes its rules.
			Assert.Empty(Rules(id));
		}
	}
}
