/*
 * Tests QuotationMasterMI for counsellor profiles against the database reached through
 * StandIn.NewDataLib. Every test first saves a new profile through SaveNew, whose ProfId comes
 * from StandIn.Unique. Reusing a ProfId would be refused, as NewProfileWithATakenProfIdIsRefused
 * shows. The tests then check the listing, the reload and a second save, refusal of a taken
 * ProfId, and deletion.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Xunit;
using AppException = Bralerio.AppServices.Exception.Exception;

namespace Backend.Tests
{
	public class CounsellorProfileTests
	{
		/// <summary>
		/// xUnit builds a new instance of the class for each test, so every test gets its own
		/// master and DataLib.
		/// </summary>
		private readonly QuotationMasterMI master = new QuotationMasterMI(StandIn.NewDataLib());

		/// <summary>
		/// Returns the number SaveMasterDetail gives for the new profile, which the tests then use
		/// as its ProfNumb key.
		/// </summary>
		private int SaveNew(string profID)
		{
			DataRow row = master.GetMasterRow(0);
			row["ProfId"] = profID;
			row["ProfDate"] = new DateTime(2026, 6, 1);
			row["Name"] = "Kiran Das";
			row["BirtDate"] = new DateTime(1990, 1, 15);
			row["DateGenu"] = true;
			row["AnnuTakeHome"] = 1200000m;
			DataSet detail = master.GetDetailData(0);
			// Detail rows are added by position. The reload expectations show each table's rows
			// coming back with DataType E, L or D for education, loans and dreams.
			detail.Tables["EducationData"].Rows.Add(null, "Daughter's degree", 12, 1500000);
			detail.Tables["LoansData"].Rows.Add(null, "Home loan", 15, 3000000);
			detail.Tables["DreamsData"].Rows.Add(null, "World tour", 10, 800000);
			return master.SaveMasterDetail(row, detail);
		}

		private static string[] Descriptions(DataSet detail, string table)
		{
			// Formats each row as DataType:Description:Amount, for example "L:Home loan:3000000".
			return detail.Tables[table].Rows.Cast<DataRow>().Select(r => r["DataType"] + ":" + r["Description"] + ":" + r["Amount"]).ToArray();
		}

		[Fact]
		public void SavedProfileIsListed()
		{
			string profID = StandIn.Unique("P");
			int number = SaveNew(profID);

			DataRow listed = master.GetData().Rows.Cast<DataRow>().Single(r => (int)r["ProfNumb"] == number);
			Assert.Equal(profID, listed["ProfId"]);
		}

		[Fact]
		public void SaveNewLoadsBackThenSavedAgainChanged()
		{
			int number = SaveNew(StandIn.Unique("P"));

			DataRow row = master.GetMasterRow(number);
			Assert.Equal(new object[] { "Kiran Das", true, 1200000m }, new[] { row["Name"], row["DateGenu"], row["AnnuTakeHome"] });
			DataSet detail = master.GetDetailData(number);
			Assert.Equal(new[] { "E:Daughter's degree:1500000" }, Descriptions(detail, "EducationData"));
			Assert.Equal(new[] { "L:Home loan:3000000" }, Descriptions(detail, "LoansData"));
			Assert.Equal(new[] { "D:World tour:800000" }, Descriptions(detail, "DreamsData"));

			row["Name"] = "Kiran K. Das";
			detail.Tables["LoansData"].Rows[0]["Amount"] = 2500000;
			detail.Tables["DreamsData"].Rows.Add(null, "Beach house", 20, 5000000);
			// Saving the reloaded row again must return the same number, so the second save
			// updates this profile rather than creating another.
			Assert.Equal(number, master.SaveMasterDetail(row, detail));

			Assert.Equal("Kiran K. Das", master.GetMasterRow(number)["Name"]);
			DataSet saved = master.GetDetailData(number);
			Assert.Equal(new[] { "E:Daughter's degree:1500000" }, Descriptions(saved, "EducationData"));
			Assert.Equal(new[] { "L:Home loan:2500000" }, Descriptions(saved, "LoansData"));
			Assert.Equal(new[] { "D:World tour:800000", "D:Beach house:5000000" }, Descriptions(saved, "DreamsData"));
		}

		[Fact]
		public void NewProfileWithATakenProfIdIsRefused()
		{
			string profID = StandIn.Unique("P");
			SaveNew(profID);

			// The second save throws the application exception whose message joins the collected
			// business messages. The count of 1 below shows that nothing was inserted.
			AppException refused = Assert.Throws<AppException>(() => SaveNew(profID));

			Assert.Contains("Record already exists", refused.Message);
			// count(*) comes back as a 64-bit value, hence 1L.
			Assert.Equal(1L, StandIn.Scalar("SELECT count(*) FROM VMGold.dbo.UXCounMast WHERE ProfID = '" + profID + "'"));
		}

		[Fact]
		public void DeletedProfileIsGone()
		{
			int number = SaveNew(StandIn.Unique("P"));

			Assert.True(master.DeleteMasterDetail(number));

			Assert.DoesNotContain(number, master.GetData().Rows.Cast<DataRow>().Select(r => (int)r["ProfNumb"]));
			// After the delete, GetMasterRow still returns a row, but its ProfNumb is DBNull.
			Assert.Equal(DBNull.Value, master.GetMasterRow(number)["ProfNumb"]);
		}
	}
}
