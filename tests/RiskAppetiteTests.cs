/*
 * Reads every risk appetite, sets the split of RiskAppeID 2 to 55 equity, 25 balanced and 20 debt,
 * and saves the whole table with SaveData. The reloaded row must carry the new split, and the row
 * count must not change.
 */
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Xunit;

namespace Backend.Tests
{
	public class RiskAppetiteTests
	{
		[Fact]
		public void SavedSplitsAreListed()
		{
			RiskAppetiteMaster master = new RiskAppetiteMaster(StandIn.NewDataLib());
			DataTable appetites = master.GetData(null);
			DataRow moderate = appetites.Rows.Cast<DataRow>().Single(r => (int)r["RiskAppeID"] == 2);
			moderate["Equity"] = 55m;
			moderate["Balanced"] = 25m;
			moderate["Debt"] = 20m;

			Assert.True(master.SaveData(appetites));

			DataRow saved = master.GetData(null).Rows.Cast<DataRow>().Single(r => (int)r["RiskAppeID"] == 2);
			Assert.Equal(new object[] { 55m, 25m, 20m }, new[] { saved["Equity"], saved["Balanced"], saved["Debt"] });
			Assert.Equal(appetites.Rows.Count, master.GetData(null).Rows.Count);
		}
	}
}
