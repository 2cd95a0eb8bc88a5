using System.Data;

using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for RiskAppetiteMaster.
	/// </summary>
	public class RiskAppetiteMaster : IMFMiscellaneousDALExtended, IMFMiscellaneousDAL
	{
		#region PRIVATE DATA MEMBERS

		private DataLib dataLibrary=null;

		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// Constructor to initialize the connectiong string must be
		/// passed. 
		/// </summary>
		/// <param name="dataLib">DataLib object that holds the connection string</param>
		public RiskAppetiteMaster(DataLib dataLib)
		{
			dataLibrary = dataLib;
		}

		#endregion

		#region INTERFACE METHODS

		/// <summary>
		/// This method saves the data to the database. 
		/// This method is part of Miscellaneous Inteface to 
		/// maintin the genericity.
		/// </summary>
		/// <param name="detailData">Not apllicable in this module, no implmentation</param>
		/// <returns>Returns true/false</returns>
		public bool SaveData(DataSet detailData)
		{
			// Always false: this interface overload does nothing, and only the DataTable overload
			// saves.
			return false;
		}

		/// <summary>
		/// This method saves the data to the database. 
		/// The data is stored in the form of DataTable.
		/// </summary>
		/// <param name="riskAppetiteData">Data to save in the form of DataTable</param>
		/// <returns>Returns true if saved; Otherwise false.</returns>
		public bool SaveData(DataTable riskAppetiteData)
		{
			RiskAppetite riskAppetite = null;

			try
			{
				riskAppetite = new RiskAppetite(dataLibrary);
				return riskAppetite.SaveData(riskAppetiteData);
			}
			catch
			{
				throw;
			}
			finally
			{
				riskAppetite = null;
			}
		}

		/// <summary>
		/// This method returns the data in the form of DataSet.
		/// </summary>
		/// <param name="filterBy">No fileter is applicable to this module</param>
		/// <returns>Returns DataSet</returns>
		public DataSet GetDetailData(object filterBy)
		{
			// Returns null by design of this module; callers must not dereference the result.
			return null;
		}

		/// <summary>
		/// This method returns the data in the form of DataTable.
		/// </summary>
		/// <param name="filterBy">No fileter is applicable to this module</param>
		/// <returns>Returns DataTable</returns>
		public DataTable GetData(object filterBy)
		{
			RiskAppetite riskAppetite = null;

			try
			{
				riskAppetite = new RiskAppetite(dataLibrary);
				return riskAppetite.GetData(filterBy);
			}
			catch
			{
				throw;
			}
			finally
			{
				riskAppetite = null;
			}
		}

		/// <summary>
		/// This method returns the data in the form of DataSet.
		/// This method is part of Risk Appetite Interface to 
		/// maintin the genericity.
		/// </summary>
		/// <param name="filterBy">Not applicable for this method</param>
		/// <param name="methodName">Not applicable for this method</param>
		/// <returns>returns null</returns>
		public DataSet ProcessData(object filterBy, string methodName)
		{
			// Always null regardless of arguments.
			return null;
		}
	
		#endregion
	}
}
