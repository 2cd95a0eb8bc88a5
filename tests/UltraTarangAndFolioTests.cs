using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Xunit;

namespace Backend.Tests
{
	public class UltraTarangAndFolioTests
	{
		/// <summary>
		/// xUnit builds a new class instance for each test, so every test gets its own two DataLib
		/// instances.
		/// </summary>
		private readonly GoalBasePlanningMaster goals = new GoalBasePlanningMaster(StandIn.NewDataLib());
		private readonly GoalFolioFundMappingMaster folios = new GoalFolioFundMappingMaster(StandIn.NewDataLib());

		/// <summary>
		/// Takes the save method as a delegate so the same plan can go through either data class.
		/// It fills the master row and two flagged InvePlanning rows, equity 3000 in fund 1 and
		/// debt 2000 in fund 4, and returns the id the save gives back.
		/// </summary>
		private static int SaveNewUltra(Func<DataRow, DataSet, int> save, DataSet blank, string number)
		{
			DataRow plan = blank.Tables["UltratTarangPlan"].NewRow();
			plan["PlanRefeNumb"] = number;
			plan["CustName"] = "Vikram Sen";
			plan["MembID"] = 2;
			plan["SumAssured"] = 2500000L;
			plan["1mthSIP"] = 5000.0;
			plan["IsmanCap"] = false;
			DataTable planning = blank.Tables["InvePlanning"];
			GoalPlanningTests.Add(planning, "FundID", 1, "InveEqui", 3000, "InveDebt", 0, "Type", "SIP", "isUltrataranplan", true);
			GoalPlanningTests.Add(planning, "FundID", 4, "InveEqui", 0, "InveDebt", 2000, "Type", "SIP", "isUltrataranplan", true);
			return save(plan, blank);
		}

		private static long GoalPlanningRows()
		{
			// Rows with IsUltra false are the goal-planning rows, so this count shows whether an
			// Ultra save also added to them.
			return (long)StandIn.Scalar("SELECT count(*) FROM VMGold.dbo.UMGoalInvePlan WHERE NOT IsUltra");
		}

		[Fact]
		public void UltraTarangPlanSavesLoadsAndSavesAgain()
		{
			GoalPlanningTests.SaveNew(goals, StandIn.Unique("G"));
			// Baseline taken before the Ultra saves, so the last assert expects exactly one more:
			// the unflagged LS row added before the second save.
			long goalRows = GoalPlanningRows();
			string number = StandIn.Unique("T");
			// Passing null gives the empty tables a new plan is filled into.
			int id = SaveNewUltra(goals.SaveUltraTarangPlanMast, goals.GetUltraDetailData(null), number);

			DataSet plan = goals.GetUltraDetailData(id);
			DataRow master = plan.Tables["UltratTarangPlan"].Rows[0];
			Assert.Equal(new object[] { number, 2500000L, 5000.0 }, new[] { master["PlanRefeNumb"], master["SumAssured"], master["1mthSIP"] });
			// Integers 3000 and 0 come back as doubles. InvePlanningMC joins the fund names for
			// funds 1 and 4.
			Assert.Equal(new object[] { 3000.0, 0.0 }, StandIn.Column(plan.Tables["InvePlanning"], "InveEqui"));
			Assert.Equal(new object[] { "Growth Equity Fund", "Income Debt Fund" }, StandIn.Column(plan.Tables["InvePlanningMC"], "FundName"));

			// The debt amount on the second row changes from 2000 to 2500.
			plan.Tables["InvePlanning"].Rows[1]["InveDebt"] = 2500;
			// A row left without the flag after an Ultra Tarang row is stored as a goal-planning row.
			GoalPlanningTests.Add(plan.Tables["InvePlanning"], "FundID", 2, "InveEqui", 1000, "InveDebt", 0, "Type", "LS");
			master["CustName"] = "Vikram K. Sen";
			// A re-save returns the existing id and does not create a new plan.
			Assert.Equal(id, goals.SaveUltraTarangPlanMast(master, plan));

			DataSet saved = goals.GetUltraDetailData(id);
			Assert.Equal("Vikram K. Sen", saved.Tables["UltratTarangPlan"].Rows[0]["CustName"]);
			// Only the two flagged rows come back, 0 and 2500; the LS row is not part of the Ultra
			// plan.
			Assert.Equal(new object[] { 0.0, 2500.0 }, StandIn.Column(saved.Tables["InvePlanning"], "InveDebt"));
			Assert.Equal(goalRows + 1, GoalPlanningRows());
		}

		[Fact]
		public void UltraTarangDuplicateCheckAndDelete()
		{
			string number = StandIn.Unique("T");
			int id = SaveNewUltra(goals.SaveUltraTarangPlanMast, goals.GetUltraDetailData(null), number);

			UltraTarangPlanning planning = new UltraTarangPlanning(StandIn.NewDataLib());
			// Against a new plan (id 0) the number is taken; against the plan that owns it, it is
			// not a duplicate.
			Assert.True(planning.IsDupQuotation(number, 0));
			Assert.False(planning.IsDupQuotation(number, id));
			Assert.True(planning.DeleteMasterDetail(id));

			DataSet gone = goals.GetUltraDetailData(id);
			// Deleting removes the master row and its planning rows.
			Assert.Empty(gone.Tables["UltratTarangPlan"].Rows);
			Assert.Empty(gone.Tables["InvePlanning"].Rows);
		}

		/// <summary>
		/// Builds the FolioFundDetails table the folio save reads, one row per holding. Any
		/// ExistMapp table row works because each carries FoliID, Investtypeid and Investtype.
		/// </summary>
		private static DataSet Mapping(params DataRow[] holdings)
		{
			DataTable mapping = new DataTable("FolioFundDetails");
			mapping.Columns.Add("FoliID");
			mapping.Columns.Add("Investtypeid");
			mapping.Columns.Add("Investtype");
			foreach (DataRow holding in holdings)
			{
				mapping.Rows.Add(holding["FoliID"], holding["Investtypeid"], holding["Investtype"]);
			}
			DataSet detail = new DataSet();
			detail.Tables.Add(mapping);
			return detail;
		}

		[Fact]
		public void FolioMappingSetsThePlanDatesAndLoadsBack()
		{
			int id = GoalPlanningTests.SaveNew(goals, StandIn.Unique("G"));
			DataSet goal = goals.GetDetailData(id, 0);
			// A second fixed deposit gives the fixed table two rows, so mapping only the first one
			// leaves the second one unmapped.
			GoalPlanningTests.Add(goal.Tables["ExistInvInFixInv"], "InveType", "Fixed", "InveDesc", "Second deposit", "InveAmou", 50000, "ExistMapInveID", 1);
			goals.SaveMasterDetail(goals.GetMasterRow(id), goal);
			DataSet holdings = folios.GetDetailData(id, 0);
			Assert.Equal(new object[] { 1 }, StandIn.Column(holdings.Tables["ExistMappInvInMF"], "FoliID"));
			Assert.Equal(new object[] { "Endowment Plus" }, StandIn.Column(holdings.Tables["ExistMappInvInLifeInsurance"], "ProdName"));
			Assert.Equal(2, holdings.Tables["ExistMappInvInFixInv"].Rows.Count);
			DataRow plan = goals.GetMasterRow(id);
			plan["MappDate"] = new DateTime(2026, 8, 1);
			plan["ReviewDate"] = new DateTime(2027, 8, 1);

			Assert.Equal(id, folios.SaveMasterDetail(plan, Mapping(holdings.Tables["ExistMappInvInMF"].Rows[0],
				holdings.Tables["ExistMappInvInLifeInsurance"].Rows[0], holdings.Tables["ExistMappInvInFixInv"].Rows[0])));

			DataRow mapped = goals.GetMasterRow(id);
			// The save writes both plan dates and sets MappStatus to true.
			Assert.Equal(new object[] { new DateTime(2026, 8, 1), new DateTime(2027, 8, 1), true },
				new[] { mapped["MappDate"], mapped["ReviewDate"], mapped["MappStatus"] });
			DataSet loaded = folios.GetDetailData(id, 0);
			Assert.Equal(new object[] { 1 }, StandIn.Column(loaded.Tables["ExistMappInvInMF"], "Mapped"));
			Assert.Equal(new object[] { 1 }, StandIn.Column(loaded.Tables["ExistMappInvInLifeInsurance"], "Mapped"));
			// Only the first fixed deposit was mapped: 1, then 0.
			Assert.Equal(new object[] { 1, 0 }, StandIn.Column(loaded.Tables["ExistMappInvInFixInv"], "Mapped"));

			// Joins all mapping rows of the plan into one ordered string, so two mapping states
			// compare as plain text.
			string mappingRows = "SELECT string_agg(FoliID || '|' || InvestTypeID || '|' || InvestType, ',' ORDER BY MappID) FROM VMGold.dbo.UMGoalSchemMapp WHERE PlanID = " + id;
			object saved = StandIn.Scalar(mappingRows);
			// Saving the same set of mapped holdings again must leave the stored mapping rows
			// unchanged.
			folios.SaveMasterDetail(plan, Mapping(loaded.Tables.Cast<DataTable>().SelectMany(t => t.Select("Mapped = 1")).ToArray()));
			Assert.Equal(saved, StandIn.Scalar(mappingRows));

			// A save replaces the whole mapping: with only the stock holding sent, the fund
			// holding goes back to 0.
			folios.SaveMasterDetail(plan, Mapping(loaded.Tables["ExistMappInvInStock"].Rows[0]));
			DataSet again = folios.GetDetailData(id, 0);
			Assert.Equal(new object[] { 0 }, StandIn.Column(again.Tables["ExistMappInvInMF"], "Mapped"));
			Assert.Equal(new object[] { 1 }, StandIn.Column(again.Tables["ExistMappInvInStock"], "Mapped"));
		}

		/// <summary>
		/// One line per row as "Table:v1|v2|…", so two DataSets are equal only when their tables,
		/// row order and values all match.
		/// </summary>
		private static string Flat(DataSet data)
		{
			return string.Join("\n", data.Tables.Cast<DataTable>().SelectMany(t => t.Rows.Cast<DataRow>()
				.Select(r => t.TableName + ":" + string.Join("|", r.ItemArray))));
		}

		[Fact]
		public void FolioMasterGivesWhatTheGoalMasterGives()
		{
			// The plan is saved through the folio class, yet both classes must read it back
			// identically.
			int ultra = SaveNewUltra(folios.SaveUltraTarangPlanMast, folios.GetUltraDetailData(null), StandIn.Unique("T"));
			Assert.Equal(Flat(goals.GetUltraDetailData(ultra)), Flat(folios.GetUltraDetailData(ultra)));
			Assert.Equal(2, folios.GetUltraDetailData(ultra).Tables["InvePlanning"].Rows.Count);

			int goal = GoalPlanningTests.SaveNew(goals, StandIn.Unique("G"));
			Assert.Equal(Flat(goals.GetDetailDataCS(goal, 0)), Flat(folios.GetDetailDataCS(goal, 0)));
			Assert.NotEmpty(folios.GetDetailDataCS(goal, 0).Tables["GoalList"].Rows);

			folios.SaveUserRiskProfileDetail(1, 2);
			// Member 1 now has risk profile 2.
			Assert.Equal(2, StandIn.Scalar("SELECT RiskProfID FROM VMGold.dbo.UMMemb WHERE MembID = 1"));
		}
	}
}
