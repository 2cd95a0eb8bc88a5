using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for RiskAppetite.
	/// </summary>
	internal class RiskAppetite
	{
		#region PRIVATE DATA MEMBERS

		private DataLib dataLibrary = null;

		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// Constructor to initialize the DataLib is passed.
		/// </summary>
		/// <param name="dataLib">DataLib object that holds the connection string and database provider</param>
		internal RiskAppetite(DataLib dataLib)
		{
			dataLibrary = dataLib;
		}

		#endregion

		#region INTERNAL METHODS

		/// <summary>
		/// This method saves the data to the database. 
		/// The data is stored in the form of DataTable.
		/// </summary>
		/// <param name="riskAppetiteData">Data to save in the form of DataTable</param>
		/// <returns>Returns true if data is saved; Otherwise false.</returns>
		internal bool SaveData(DataTable riskAppetiteData)
		{
			string sp = "";
			IDbTransaction trans = null;
			IDbConnection conn = null;
			bool blnSaved = false;

			IDbDataParameter[] prmArray = null;
			
			try
			{
				// The four parameters are created once and reused for every row, only their values
				// change between calls.
				prmArray = new SqlParameter[4];

				conn = dataLibrary.GetConnection();
				trans = conn.BeginTransaction();

				sp = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRiskAppetiteSave";

				prmArray[0] = new SqlParameter("@equity", System.Data.SqlDbType.Decimal);
				prmArray[1] = new SqlParameter("@balanced", System.Data.SqlDbType.Decimal);
				prmArray[2] = new SqlParameter("@debt", System.Data.SqlDbType.Decimal);
				prmArray[3] = new SqlParameter("@riskAppetiteID", System.Data.SqlDbType.TinyInt);

				// Each row is saved by a separate call; all share one transaction, so one failing
				// row undoes the earlier ones.
				foreach(DataRow row in riskAppetiteData.Rows)
				{
					prmArray[0].Value = row["Equity"];
					prmArray[1].Value = row["Balanced"];
					prmArray[2].Value = row["Debt"];
					// RiskAppeID goes as TinyInt, limiting IDs to 0 through 255.
					prmArray[3].Value = row["RiskAppeID"];

					dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sp, prmArray);
				}

				trans.Commit();
				// Set only after commit; errors are rethrown, so false is never actually returned.
				blnSaved = true;
			}catch(SqlException)
			{
				if(trans != null)
				{
					trans.Rollback();
				}
				throw;
			}
			catch(OleDbException)
			{
				if(trans != null)
				{
					trans.Rollback();
				}

				throw;
			}
			catch(System.Exception)
			{
				if(trans != null)
				{
					trans.Rollback();
				}

				throw;
			}
			finally
			{
				if(trans != null)
				{
					trans.Dispose();
				}
				prmArray = null;
			}

			return blnSaved;
		}


        /// <summary>
        /// This method returns the data in the form of DataTable.
        /// </summary>
        /// <param name="filterBy">No filter is used</param>
        /// <returns>Returns the DataTable</returns>
        internal DataTable GetData(object filterBy)
        {
			string sp=null;
			
			DataTable dtTable=null;

			try
			{
				// filterBy is ignored; the procedure always returns the full list.
				sp = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRiskAppetiteGet";
				dtTable = dataLibrary.GetDataTable("Execute " + sp);
			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}

			return dtTable;
        }

		#endregion

	}
}
