/*
 * Runs one set of lead-query checks against both LeadGenerator and CommunicationPanel. Each
 * class's methods are wrapped in a Queries record, so every shared scenario is written once and is
 * called through Lead() or Panel(). Helpers build a query with numbered criteria, read the
 * criteria back as "CriteriaID=CritVal1" strings, and assemble the parameters of a query run. Each
 * scenario saves through SaveMasterDetail and reloads through GetMasterRow and GetDetailData. Some
 * scenarios also count rows in VMGold tables directly through StandIn.Scalar. Run results are
 * compared by CustID, so they rest on customers already in the database.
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
	/// <summary>Lead queries through LeadGenerator and through CommunicationPanel, which share them.</summary>
	public class LeadQueryTests
	{
		/// <summary>The calls the two classes share, as the tier makes them.</summary>
		private sealed class Queries
		{
			internal Func<object, DataRow> GetMasterRow;
			internal Func<object, int, DataSet> GetDetailData;
			internal Func<DataRow, DataSet, int> SaveMasterDetail;
			internal Func<object, bool> DeleteMasterDetail;
			internal Func<string, int, bool> IsDupQuotation;
			/// <summary>
			/// Row-status codes for a changed and a deleted detail row. Each class takes its own
			/// RowStatus members for these, so scenarios use these fields instead of naming a
			/// member.
			/// </summary>
			internal byte Changed;
			internal byte Deleted;
		}

		private static Queries Lead()
		{
			LeadGenerator lead = new LeadGenerator(StandIn.NewDataLib());
			return new Queries { GetMasterRow = lead.GetMasterRow, GetDetailData = lead.GetDetailData, SaveMasterDetail = lead.SaveMasterDetail,
				DeleteMasterDetail = lead.DeleteMasterDetail, IsDupQuotation = lead.IsDupQuotation,
				Changed = (byte)RowStatus.OldRowModified, Deleted = (byte)RowStatus.DeletedRow };
		}

		private static Queries Panel()
		{
			CommunicationPanel panel = new CommunicationPanel(StandIn.NewDataLib());
			return new Queries { GetMasterRow = panel.GetMasterRow, GetDetailData = panel.GetDetailData, SaveMasterDetail = panel.SaveMasterDetail,
				DeleteMasterDetail = panel.DeleteMasterDetail, IsDupQuotation = panel.IsDupQuotation,
				Changed = (byte)RowStatus.MODIFIED, Deleted = (byte)RowStatus.DELETED };
		}

		/// <summary>
		/// Loads the criteria of one query. With id 0 it gives the empty LeadQueryDeta table that
		/// SaveNew fills for a new query.
		/// </summary>
		private static DataSet Criteria(Queries queries, int id)
		{
			DBParameters parameters = new DBParameters();
			parameters.Add("LeadQueryID", id);
			return queries.GetDetailData(parameters, 0);
		}

		private static string[] CriteriaValues(Queries queries, int id)
		{
			// Each row becomes "CriteriaID=CritVal1", so a query saved with two criteria reads
			// back as "1=v1", "2=v2" in row order.
			return Criteria(queries, id).Tables["LeadQueryDeta"].Rows.Cast<DataRow>().Select(r => r["CriteriaID"] + "=" + r["CritVal1"]).ToArray();
		}

		private static int SaveNew(Queries queries, string number, int criteria)
		{
			// GetMasterRow(0) gives the blank row for a new query; SaveMasterDetail returns the ID
			// the query is saved under.
			DataRow query = queries.GetMasterRow(0);
			query["QueryRefNo"] = number;
			query["QueryDate"] = new DateTime(2026, 10, 1);
			query["QueryNotes"] = "Pune families";
			query["ModiBy"] = 7;
			DataSet detail = Criteria(queries, 0);
			for (int i = 1; i <= criteria; i++)
			{
				// Row i carries CriteriaID i and value "v" + i, and is marked New so the save
				// inserts it. With criteria 0 the query is saved with no criteria rows.
				detail.Tables["LeadQueryDeta"].Rows.Add(null, 1, i, false, "v" + i, null, (byte)RowStatus.New);
			}
			return queries.SaveMasterDetail(query, detail);
		}

		private static void SaveChangedAddedDeleted(Queries queries)
		{
			int id = SaveNew(queries, StandIn.Unique("L"), 2);
			Assert.Equal("Pune families", queries.GetMasterRow(id)["QueryNotes"]);
			Assert.Equal(new[] { "1=v1", "2=v2" }, CriteriaValues(queries, id));

			// In one save, row 0 is changed to "w1", row 1 is marked deleted, and a row with
			// CriteriaID 3 is added, so the expected result is "1=w1", "3=v3".
			DataSet detail = Criteria(queries, id);
			DataTable rows = detail.Tables["LeadQueryDeta"];
			rows.Rows[0]["CritVal1"] = "w1";
			rows.Rows[0]["RowStatus"] = queries.Changed;
			rows.Rows[1]["RowStatus"] = queries.Deleted;
			rows.Rows.Add(null, 2, 3, true, "v3", "x3", (byte)RowStatus.New);
			Assert.Equal(id, queries.SaveMasterDetail(queries.GetMasterRow(id), detail));
			// Saving the criteria again exactly as loaded must keep the ID and leave the rows as
			// they were.
			Assert.Equal(id, queries.SaveMasterDetail(queries.GetMasterRow(id), Criteria(queries, id)));

			Assert.Equal(new[] { "1=w1", "3=v3" }, CriteriaValues(queries, id));
		}

		/// <summary>Deletes a criteria row whose ID is another query's ID; that query keeps its criteria.</summary>
		private static void DeletingACriteriaRowLeavesOtherQueriesAlone(Queries queries)
		{
			// The loops arrange for owner's first criteria row to have a LeadQueryDetaID equal to
			// the LeadQueryID of the next query saved. The first loop repeats an unchanged save of
			// owner and ends only once a save leaves that row with an ID above the largest
			// LeadQueryID.
			int owner = SaveNew(queries, StandIn.Unique("L"), 1);
			Func<int> rowID = () => (int)Criteria(queries, owner).Tables["LeadQueryDeta"].Rows[0]["LeadQueryDetaID"];
			Func<int> lastQuery = () => (int)StandIn.Scalar("SELECT max(LeadQueryID) FROM VMGold.dbo.UMLeadQueryMast");
			while (rowID() <= lastQuery())
			{
				queries.SaveMasterDetail(queries.GetMasterRow(owner), Criteria(queries, owner));
			}
			// Queries with no criteria then raise the largest LeadQueryID to one below the row ID.
			// With row ID 40 and largest query 37, queries 38 and 39 are added, and if IDs follow
			// one after another, other gets 40, which the assertion below checks.
			while (lastQuery() < rowID() - 1)
			{
				SaveNew(queries, StandIn.Unique("L"), 0);
			}
			int other = SaveNew(queries, StandIn.Unique("L"), 2);
			DataSet detail = Criteria(queries, owner);
			Assert.Equal(other, detail.Tables["LeadQueryDeta"].Rows[0]["LeadQueryDetaID"]);
			// Deleting the row whose ID matches other must remove only owner's criterion; other
			// keeps both of its rows.
			detail.Tables["LeadQueryDeta"].Rows[0]["RowStatus"] = queries.Deleted;

			queries.SaveMasterDetail(queries.GetMasterRow(owner), detail);

			Assert.Empty(CriteriaValues(queries, owner));
			Assert.Equal(new[] { "1=v1", "2=v2" }, CriteriaValues(queries, other));
		}

		/// <summary>
		/// run makes a query run for the given ID and must return at least one lead before the
		/// delete.
		/// </summary>
		private static void DuplicateAndDelete(Queries queries, Func<int, DataTable> run)
		{
			string number = StandIn.Unique("L");
			int id = SaveNew(queries, number, 2);
			// A number counts as taken for a new query (ID 0) but not for the query that holds it.
			Assert.True(queries.IsDupQuotation(number, 0));
			Assert.False(queries.IsDupQuotation(number, id));
			Assert.NotEmpty(run(id).Rows);

			Assert.True(queries.DeleteMasterDetail(id));

			// After the delete, GetMasterRow still returns a row, with LeadQueryID DBNull. No
			// criteria row or UMLeadGeneData row may still name the ID.
			Assert.Equal(DBNull.Value, queries.GetMasterRow(id)["LeadQueryID"]);
			Assert.Equal(0L, StandIn.Scalar("SELECT count(*) FROM VMGold.dbo.UMLeadQueryDeta WHERE LeadQueryID = " + id));
			Assert.Equal(0L, StandIn.Scalar("SELECT count(*) FROM VMGold.dbo.UMLeadGeneData WHERE QueryID = " + id));
		}

		/// <summary>
		/// Builds the parameters of a query run: the simple, medium and complex clauses, the
		/// family-level and fired flags as 1 or 0, and the page size and page number, with page 1
		/// as the first page.
		/// </summary>
		private static DBParameters Run(int id, string simple, string medium, string complex, bool familyLevel, bool fired, int pageSize, int page)
		{
			DBParameters parameters = new DBParameters();
			parameters.Add("LeadQueryID", null);
			parameters.Add("QueryID", id);
			parameters.Add("ProdID", 1);
			parameters.Add("PoliDate", "2024-01-01");
			parameters.Add("SimpleQuery", simple);
			parameters.Add("MediumQuery", medium);
			parameters.Add("ComplexQuery", complex);
			parameters.Add("QueryFire", fired ? 1 : 0);
			parameters.Add("IsFamiLevel", familyLevel ? 1 : 0);
			parameters.Add("pageSize", pageSize);
			parameters.Add("currentPage", page);
			return parameters;
		}

		private static object[] Leads(DataSet page)
		{
			// CustID of each row of the first table, in the order returned.
			return page.Tables[0].Rows.Cast<DataRow>().Select(r => r["CustID"]).ToArray();
		}

		private static DataTable LeadRun(int id)
		{
			return new LeadGenerator(StandIn.NewDataLib()).GetDetailData(Run(id, "City = 'Pune'", "", "", false, false, 10, 1), 0).Tables[0];
		}

		private static DataTable PanelRun(int id, string filter)
		{
			DBParameters parameters = Run(id, "City = 'Pune'", "", "", false, false, 10, 1);
			// The panel run takes two more parameters: an extra filter clause and user ID 7.
			parameters.Add("filterClause", filter);
			parameters.Add("UserID", 7);
			return new CommunicationPanel(StandIn.NewDataLib()).GetDetailData(parameters, 0).Tables[0];
		}

		[Fact]
		public void LeadQuerySavedChangedAddedAndDeleted()
		{
			SaveChangedAddedDeleted(Lead());
		}

		[Fact]
		public void LeadQueryRowDeleteLeavesOtherQueriesAlone()
		{
			DeletingACriteriaRowLeavesOtherQueriesAlone(Lead());
		}

		[Fact]
		public void LeadQueryRunsNarrowAndPage()
		{
			LeadGenerator lead = new LeadGenerator(StandIn.NewDataLib());
			int id = SaveNew(Lead(), StandIn.Unique("L"), 1);

			// With City = 'Pune' alone the run gives customers 1, 2, 4 and 5. Adding the medium
			// clause narrows this to 1 and 5, family level brings 2 back, and the complex clause
			// leaves only 5.
			Assert.Equal(new object[] { 1, 2, 4, 5 }, Leads(lead.GetDetailData(Run(id, "City = 'Pune'", "", "", false, false, 10, 1), 0)));
			Assert.Equal(new object[] { 1, 5 }, Leads(lead.GetDetailData(Run(id, "City = 'Pune'", "Income > 1000000", "", false, false, 10, 1), 0)));
			Assert.Equal(new object[] { 1, 2, 5 }, Leads(lead.GetDetailData(Run(id, "City = 'Pune'", "Income > 1000000", "", true, false, 10, 1), 0)));
			Assert.Equal(new object[] { 5 }, Leads(lead.GetDetailData(Run(id, "City = 'Pune'", "Income > 1000000", "Age > 50", false, false, 10, 1), 0)));
			// The unnarrowed run with family level and a second argument of 1 gives 1, 4 and 5.
			Assert.Equal(new object[] { 1, 4, 5 }, Leads(lead.GetDetailData(Run(id, "City = 'Pune'", "", "", true, false, 10, 1), 1)));

			// This unasserted Pune run comes first. The fired Mumbai run below is expected to
			// return 4 and 5, which is page 2, at size 2, of the Pune list 1, 2, 4, 5.
			lead.GetDetailData(Run(id, "City = 'Pune'", "", "", false, false, 10, 1), 0);
			Assert.Equal(new object[] { 4, 5 }, Leads(lead.GetDetailData(Run(id, "City = 'Mumbai'", "", "", false, true, 2, 2), 0)));
		}

		[Fact]
		public void LeadQueryDuplicateAndDelete()
		{
			DuplicateAndDelete(Lead(), LeadRun);
		}

		[Fact]
		public void PanelQuerySavedChangedAddedAndDeleted()
		{
			SaveChangedAddedDeleted(Panel());
		}

		[Fact]
		public void PanelQueryRowDeleteLeavesOtherQueriesAlone()
		{
			DeletingACriteriaRowLeavesOtherQueriesAlone(Panel());
		}

		[Fact]
		public void PanelPagesTheUsersLeadsThroughTheFilter()
		{
			int id = SaveNew(Panel(), StandIn.Unique("L"), 1);

			// With no filter the panel run gives 1, 2 and 5; the filter Age < 50 narrows it to 1
			// and 2.
			Assert.Equal(new object[] { 1, 2, 5 }, PanelRun(id, "").Rows.Cast<DataRow>().Select(r => r["CustID"]).ToArray());
			Assert.Equal(new object[] { 1, 2 }, PanelRun(id, "Age < 50").Rows.Cast<DataRow>().Select(r => r["CustID"]).ToArray());
		}

		[Fact]
		public void PanelQueryDuplicateAndDelete()
		{
			DuplicateAndDelete(Panel(), id => PanelRun(id, ""));
		}
	}
}
