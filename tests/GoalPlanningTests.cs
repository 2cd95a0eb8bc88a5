/*
 * Tests GoalBasePlanningMaster for goal plans against the database reached through
 * StandIn.NewDataLib. SaveNew fills every detail table of an empty plan and saves it, and the
 * tests reload, re-save, view and delete what it stored. Several expectations rely on rows the
 * tests never save, such as fund names, model folios, risk questions and member 2's holdings.
 * Those rows must already exist in the database.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Xunit;

namespace Backend.Tests
{
	public class GoalPlanningTests
	{
		/// <summary>
		/// A fresh master for each test, since xUnit creates one class instance per test.
		/// </summary>
		private readonly GoalBasePlanningMaster master = new GoalBasePlanningMaster(StandIn.NewDataLib());

		/// <summary>Adds a row, setting the named columns.</summary>
		internal static DataRow Add(DataTable table, params object[] namesAndValues)
		{
			DataRow row = table.NewRow();
			for (int i = 0; i < namesAndValues.Length; i += 2)
			{
				row[(string)namesAndValues[i]] = namesAndValues[i + 1] ?? DBNull.Value;
			}
			table.Rows.Add(row);
			return row;
		}

		/// <summary>A new plan with one row in each existing investment, the two gold rows, one planning row,
		/// one future recommendation and one customised goal.</summary>
		internal static int SaveNew(GoalBasePlanningMaster master, string number)
		{
			// Null serves as the key for a new plan here, where the counsellor tests pass 0.
			DataRow plan = master.GetMasterRow(null);
			plan["PlanRefeNumb"] = number;
			plan["CustName"] = "Asha Rao";
			plan["MembID"] = 1;
			plan["PlanDate"] = new DateTime(2026, 7, 1);
			plan["GoalTitl"] = "Retirement";
			plan["PresValu"] = 5000000.0;
			plan["GoalProt"] = true;
			plan["ModeLSID"] = 1;
			plan["ModelSIPID"] = 1;
			plan["MappStatus"] = false;
			plan["IsWhatIftrue"] = false;
			DataSet detail = master.GetDetailData(null, 0);
			Add(detail.Tables["ExistInvInMF"], "InveType", "MF", "FundID", 1, "PresAUM", 250000, "FundSIP", 5000, "MFAUMAdvi", "Hold", "foliid", 1, "SIPID", 11);
			Add(detail.Tables["ExistInvInLifeInsurance"], "InveType", "Life", "ProdName", "Endowment Plus", "EstiRetuAmou", 800000, "ProdID", 5, "Term", 20, "MatuDate", new DateTime(2035, 4, 1), "PoliKey", 1);
			Add(detail.Tables["ExistInvInFixInv"], "InveType", "Fixed", "InveDesc", "Bank deposit", "InveAmou", 200000, "InteRate", 7.1, "Compounding", "Quarterly", "MatuDate", new DateTime(2029, 6, 1), "ExistMapInveID", 1);
			// The empty detail set already holds two ExistInvInGoal rows, which are written to in
			// place rather than added. The Gold amount of 204000 checked later equals 72000 +
			// 132000, the second row's two values.
			DataTable gold = detail.Tables["ExistInvInGoal"];
			gold.Rows[0]["Gold24Ct"] = 10;
			gold.Rows[0]["Gold22Ct"] = 20;
			gold.Rows[1]["Gold24Ct"] = 72000;
			gold.Rows[1]["Gold22Ct"] = 132000;
			Add(detail.Tables["ExistInvInStock"], "InveType", "Stock", "InveDesc", "Infra Ltd", "InveAmou", 150000, "NoOfShares", 100, "TRANID", 1);
			Add(detail.Tables["ExistInvInOther"], "InveType", "Other", "InveDesc", "Plot", "InveAmou", 900000, "EstiGrowRate", 8);
			Add(detail.Tables["InvePlanning"], "FundID", 2, "InveEqui", 60000, "InveDebt", 0, "Type", "LS", "Remark", "Start now");
			Add(detail.Tables["InvRecoFutu"], "Desc", "Step up SIP", "InveEqui", 2000, "InveDebt", 1000, "Remark", "Yearly");
			Add(detail.Tables["CustomizedGoalDetails"], "YrsFromNow", 10, "CalenYr", 2036, "AmouNeed", 1500000, "InflRate", 6, "FutuValu", 2686000, "Purpose", "Higher studies", "SipReq", 12000, "IsGoalProtected", true);
			// Returns the plan ID from SaveMasterDetail, which the tests pass back to GetMasterRow
			// and GetDetailData.
			return master.SaveMasterDetail(plan, detail);
		}

		[Fact]
		public void SavedPlanLoadsBackThenSavedAgainChanged()
		{
			string number = StandIn.Unique("G");
			int id = SaveNew(master, number);

			DataRow plan = master.GetMasterRow(id);
			Assert.Equal(new object[] { number, "Asha Rao", 5000000.0, true, 1 },
				new[] { plan["PlanRefeNumb"], plan["CustName"], plan["PresValu"], plan["GoalProt"], plan["ModeLSID"] });
			DataSet detail = master.GetDetailData(id, 0);
			// The saved MF row carries only FundID 1, so its FundName comes from the fund lookup;
			// GetFundDetails(1) gives the same name.
			Assert.Equal(new object[] { "Growth Equity Fund" }, StandIn.Column(detail.Tables["ExistInvInMF"], "FundName"));
			Assert.Equal(new object[] { "Endowment Plus" }, StandIn.Column(detail.Tables["ExistInvInLifeInsurance"], "ProdName"));
			// Amounts saved as integers come back as doubles, as in 200000.0.
			Assert.Equal(new object[] { 200000.0 }, StandIn.Column(detail.Tables["ExistInvInFixInv"], "InveAmou"));
			Assert.Equal(new object[] { 10.0, 72000.0 }, StandIn.Column(detail.Tables["ExistInvInGoal"], "Gold24Ct"));
			// Gold18Ct is never set but reads back as 0.0 in both rows, not as DBNull.
			Assert.Equal(new object[] { 0.0, 0.0 }, StandIn.Column(detail.Tables["ExistInvInGoal"], "Gold18Ct"));
			Assert.Equal(new object[] { "Infra Ltd" }, StandIn.Column(detail.Tables["ExistInvInStock"], "InveDesc"));
			Assert.Equal(new object[] { 900000.0 }, StandIn.Column(detail.Tables["ExistInvInOther"], "InveAmou"));
			Assert.Equal(new object[] { "Step up SIP" }, StandIn.Column(detail.Tables["InvRecoFutu"], "Desc"));
			Assert.Equal(new object[] { 2 }, StandIn.Column(detail.Tables["InvePlanning"], "FundID"));
			Assert.Equal(new object[] { "Higher studies" }, StandIn.Column(detail.Tables["CustomizedGoalDetails"], "Purpose"));
			// ActiSummary gives one row per investment kind in this fixed order, and the Gold row
			// sits at index 3.
			Assert.Equal(new object[] { "MF", "Life", "Fixed", "Gold", "Stock", "Other" }, StandIn.Column(detail.Tables["ActiSummary"], "InveType"));
			Assert.Equal(204000.0, detail.Tables["ActiSummary"].Rows[3]["Amount"]);
			Assert.Equal(3, detail.Tables["GoldRate"].Rows.Count);
			// These fund and portfolio tables are not saved by SaveNew; they come back filled for
			// the reloaded plan.
			Assert.Equal(new object[] { 1, 4 }, StandIn.Column(detail.Tables["LumpSumFundPer"], "FundID"));
			Assert.Equal(new object[] { 2, 5 }, StandIn.Column(detail.Tables["SIPFundPer"], "FundID"));
			Assert.Equal(2, detail.Tables["ModelPortFolio"].Rows.Count);

			detail.Tables["ExistInvInMF"].Rows[0]["PresAUM"] = 300000;
			plan["GoalTitl"] = "Early retirement";
			// Re-saving the loaded plan returns the same ID, so it updates rather than inserts.
			Assert.Equal(id, master.SaveMasterDetail(plan, detail));

			Assert.Equal("Early retirement", master.GetMasterRow(id)["GoalTitl"]);
			DataSet saved = master.GetDetailData(id, 0);
			Assert.Equal(new object[] { 300000.0 }, StandIn.Column(saved.Tables["ExistInvInMF"], "PresAUM"));
			// Each table still holds exactly one row after the second save, so unchanged rows are
			// not duplicated.
			foreach (string table in new[] { "ExistInvInLifeInsurance", "ExistInvInFixInv", "ExistInvInStock", "ExistInvInOther", "InvRecoFutu", "InvePlanning", "CustomizedGoalDetails" })
			{
				Assert.Single(saved.Tables[table].Rows);
			}
			Assert.Equal(2, saved.Tables["ExistInvInGoal"].Rows.Count);
		}

		[Fact]
		public void CustomisedGoalViewDrawsOnThePlan()
		{
			int id = SaveNew(master, StandIn.Unique("G"));

			DataSet view = master.GetDetailDataCS(id, 0);

			Assert.Equal(new object[] { "Higher studies" }, StandIn.Column(view.Tables["GoalList"], "Purpose"));
			Assert.Equal(new object[] { "MF", "Life", "Fixed", "Gold", "Stock", "Other" }, StandIn.Column(view.Tables["ExistingInvestments"], "InveType"));
			Assert.Equal(204000.0, view.Tables["ExistingInvestments"].Rows[3]["Amount"]);
			Assert.Equal(new object[] { "Bluechip Equity Fund" }, StandIn.Column(view.Tables["RecommendedInvestments"], "FundName"));
			// Only the fixed deposit and life rows appear, the two saved with a MatuDate.
			Assert.Equal(new object[] { "Bank deposit", "Endowment Plus" }, StandIn.Column(view.Tables["ExistingInvestmentsMaturity"], "InveDesc"));
			Assert.Equal(new object[] { "Step up SIP" }, StandIn.Column(view.Tables["RecommendedSchemes"], "Desc"));
		}

		[Fact]
		public void DeleteLeavesNothingOfThePlan()
		{
			int id = SaveNew(master, StandIn.Unique("G"));

			Assert.True(master.DeleteMasterDetail(id));

			Assert.Equal(DBNull.Value, master.GetMasterRow(id)["PlanID"]);
			DataSet detail = master.GetDetailData(id, 0);
			foreach (string table in new[] { "ExistInvInMF", "ExistInvInLifeInsurance", "InvePlanning", "CustomizedGoalDetails", "ActiSummary" })
			{
				Assert.Empty(detail.Tables[table].Rows);
			}
			// A direct count confirms that the plan's UMGoalInvePlan rows are removed, not only
			// hidden from the reload.
			Assert.Equal(0L, StandIn.Scalar("SELECT count(*) FROM VMGold.dbo.UMGoalInvePlan WHERE PlanID = " + id));
		}

		[Fact]
		public void DuplicatePlanNumberIsAnotherPlans()
		{
			string number = StandIn.Unique("G");
			int id = SaveNew(master, number);

			// The second argument is a plan ID to leave out: 0 finds the saved plan as a
			// duplicate, while passing its own ID does not.
			Assert.True(master.IsDupQuotation(number, 0));
			Assert.False(master.IsDupQuotation(number, id));
			Assert.False(master.IsDupQuotation(StandIn.Unique("G"), 0));
		}

		[Fact]
		public void LookupsOfFundsModelFoliosAndRiskQuestions()
		{
			Assert.Equal("Growth Equity Fund", master.GetFundDetails(1).Rows[0]["FundName"]);
			Assert.Equal(4, master.GetModelFolioFundDetails(1).Rows.Count);
			Assert.Equal(new object[] { 2 }, StandIn.Column(master.GetModelBSEFolioFundDetails(1, "Equity", true), "FundID"));
			Assert.Equal(new object[] { 1 }, StandIn.Column(master.GetModelBSEFolioFundDetails(1, "Equity", false), "FundID"));
			Assert.Equal("How would you react to a 20% fall?", master.GetRiskProfiler(2)["Question"]);
		}

		[Fact]
		public void MemberRiskProfileAndExistingHoldings()
		{
			// Member 2 gets 1 and member 99 gets 0, and the scalar below shows member 2's
			// RiskProfID now set to 3.
			Assert.Equal(1, master.SaveUserRiskProfileDetail(2, 3));
			Assert.Equal(0, master.SaveUserRiskProfileDetail(99, 1));
			Assert.Equal(3, StandIn.Scalar("SELECT RiskProfID FROM VMGold.dbo.UMMemb WHERE MembID = 2"));

			// Member 2's existing holdings come from rows already in the database: one MF fund,
			// one life policy, no fixed investments, two gold rows and one stock.
			DataSet holdings = master.GetExistLIData(2);
			Assert.Equal(new object[] { 2 }, StandIn.Column(holdings.Tables["ExistInvInMF"], "FundID"));
			Assert.Equal(new object[] { "Money Back" }, StandIn.Column(holdings.Tables["ExistInvInLifeInsurance"], "ProdName"));
			Assert.Empty(holdings.Tables["ExistInvInFixInv"].Rows);
			Assert.Equal(new object[] { 5.0, 33000.0 }, StandIn.Column(holdings.Tables["ExistInvInGoal"], "Gold22Ct"));
			Assert.Equal(new object[] { "Pharma Ltd" }, StandIn.Column(holdings.Tables["ExistInvInStock"], "InveDesc"));
		}
	}
}
