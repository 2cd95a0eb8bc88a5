using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for Scenario.
	/// </summary>
	internal class Scenario
	{
		#region PRIVATE DATA MEMBERS

		private DataLib dataLibrary=null;

		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// Constructor to initialize the DataLib is passed.
		/// </summary>
		/// <param name="dataLib">DataLib object that holds the connection string and database provider</param>
		internal Scenario(DataLib dataLib)
		{
			dataLibrary = dataLib;
		}

		#endregion

		#region INERNAL METHODS

		/// <summary>
		/// This method returns the data in the form of DataSet.
		/// </summary>
		/// <param name="parameters">No filter is applicable</param>
		/// <returns>Returns the DataSet</returns>
		internal DataSet GetLookUpViewData(DBParameters parameters)
		{
			return null;
		}

	   /// <summary>
		/// Validates the both Master and Detail row for database businees validation
		/// </summary>
		/// <param name="masterDetail">DataRow object</param>
		/// <returns>True for success validation; otherwise false</returns>
		internal bool ValidateMasterDetail(DataRow masterDetail)
		{
			return false;
		}

		/// <summary>
		/// This method returns the data in the form of DataSet for the master and detail IDs.
		/// The scenario is dynamic and master table is in new scenario view.
		/// </summary>
		/// <param name="scenarioID">Master ID to view the dataset.</param>
		/// <returns>Returns DataSet</returns>
		internal DataSet GetDetailData(object scenarioID)
		{
			DataSet dsData=null;
			DataTable dtTable=null;

			try
			{
				dsData = new DataSet();
				dtTable = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) 
					+ "." + DBSettings.DBObjectOwner + ".spScenarioPerformanceDetailsGet " 
					+ Convert.ToInt32(scenarioID));
				dtTable.TableName = "PerformanceData";
				dsData.Tables.Add(dtTable);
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

			return dsData;
		}

        /// <summary>
		/// This method returns the data in the form of DataRow for the given master ID.
		/// The scenario is dynamic and master table is in new scenario view.
		/// </summary>
		/// <param name="scenarioID">Master ID of the master record to view.</param>
		/// <returns>Returns the Master data</returns>
		internal DataRow GetMasterRow(object scenarioID)
		{
			DataRow row=null;
			DataTable dt=null;

			try
			{
				dt = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) 
					+ "." + DBSettings.DBObjectOwner + ".spScenarioGetRow " 
						+ Convert.ToInt32(scenarioID));
				// As with quotations, an unknown ID yields an empty detached row rather than null.
				row = dt.Rows.Count >= 1 ? dt.Rows[0] : dt.NewRow();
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

			return row;
		}

        /// <summary>
		/// This method saves the master and detail data into the database.
		/// The scenario is dynamic and master table is in new scenario view.
		/// </summary>
		/// <param name="scenarioRow">Master data in the form of DataRow.</param>
		/// <param name="scenarioperformanceData">Detail data in the form of DataSet.</param>
		/// <returns>Returns true if data saved; false if any problem in saving.</returns>
		internal bool SaveMasterDetail(DataRow scenarioRow, DataSet scenarioperformanceData)
		{
			bool saved=false;
			IDbConnection conn=null;
			IDbTransaction trans=null;
			IDbDataParameter[] prm=null;
			string sp="";
			int scnID=0;
			string errorMsg="";
			ErrorCollection errCol=null;
			DataTable dtPerformance=null;
			
			try
			{
				prm = new SqlParameter[4];		
				errCol = new ErrorCollection();

				sp = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spScenarioSave";

				// A null ScenID means a new scenario and is sent as 0; the procedure assigns the
				// real ID.
				if (scenarioRow["ScenID"] == DBNull.Value)
				{
					scnID = 0;
				}
				else
				{
					scnID = Convert.ToInt32(scenarioRow["ScenID"]);			
				}

				prm[0] = new SqlParameter("@scenarioName", SqlDbType.VarChar, 50);
				prm[0].Value = scenarioRow["ScenDesc"];
				prm[1] = new SqlParameter("@userID", SqlDbType.Int);
				prm[1].Value = scenarioRow["ModiBy"];
				// TinyInt caps scenario IDs at 255, and Convert.ToInt32 above accepts larger
				// values that then fail at the database.
				prm[2] = new SqlParameter("@scenarioID", SqlDbType.TinyInt);
				prm[2].Direction = ParameterDirection.InputOutput;
				prm[2].Value = scnID;
				prm[3] = new SqlParameter("@message", SqlDbType.VarChar, 100);
				prm[3].Direction = ParameterDirection.InputOutput;
				prm[3].Value = DBNull.Value;
				
				conn = dataLibrary.GetConnection();	  
				trans = conn.BeginTransaction();
			
				dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sp, prm);
				scnID = Convert.ToInt32(prm[2].Value);
				errorMsg = Convert.ToString(prm[3].Value);
			
				// A non-empty output message from the procedure is treated as a business
				// rejection.
				if (errorMsg != "")
				{
					errCol.Add(errorMsg);
				}

				if (errCol.Filter(ErrorTypes.Message).Count > 0)
				{
					// This throw is caught by the first handler below, which rethrows without
					// rolling back, so the transaction is only disposed.
					throw new Bralerio.AppServices.Exception.Exception(errCol);
				}

				#region INSERT SCENARIO DETAIL DATA
				// The detail table must be named PerformanceData, as GetDetailData names it; if it
				// is missing, the null table makes the detail save throw.
				dtPerformance = scenarioperformanceData.Tables["PerformanceData"];
				SaveScenarioPerformanceDetail(scnID, dtPerformance, trans);
				#endregion

				trans.Commit();
				saved = true;
			}
			catch( Bralerio.AppServices.Exception.Exception )
			{
				throw;
			}
			catch(SqlException)
			{
				if (trans != null)
					trans.Rollback();
				throw;
			}
			catch(OleDbException)
			{
				if (trans != null)
					trans.Rollback();
				throw;
			}
			catch(System.Exception)
			{
				if (trans != null)
					trans.Rollback();
				throw;
			 }
			finally
			{
				if (trans != null)
					trans.Dispose();
				dtPerformance=null;
				prm=null;
				errCol=null;
			}

			return saved;
		}

        /// <summary>
		/// This method saves the Monetary Scenario Performance Detail data into the database.
		/// </summary>
		/// <param name="scenarioID">Master ID of the master record in which this scenario performance detail data has to save.</param>
		/// <param name="performanceData">Detail data in the form of DataTable.</param>
		/// <returns>void</returns>
		private void SaveScenarioPerformanceDetail(int scenarioID, DataTable performanceData, IDbTransaction trans)
		{
			IDbDataParameter[] prmSP=null;
			DataRow[] arrRows=null;
			string sp="";
			
			try
			{
				prmSP = new SqlParameter[6];
				// Only rows whose RowStatus differs from Unspecified are sent, so untouched rows
				// are skipped; a DBNull RowStatus also fails the comparison and is skipped.
				arrRows = performanceData.Select("RowStatus <> " 
					+ Convert.ToByte(Shared.VMGold.RowStatus.Unspecified));
				sp = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner 
					+ ".spScenarioPerformanceSave ";
				
				foreach(DataRow row in arrRows)
				{
					prmSP[0] = new SqlParameter("@projectionYear", SqlDbType.TinyInt);
					prmSP[0].Value = row["ProjYear"];

					prmSP[1] = new SqlParameter("@equity", SqlDbType.Decimal);
					// Missing Equity, Balanced or Debt values are sent as 0 instead of NULL.
					if (row["Equity"] == System.DBNull.Value)
					{
						prmSP[1].Value = 0;
					}
					else
					{
						prmSP[1].Value = row["Equity"];
					}

					prmSP[2] = new SqlParameter("@balanced", SqlDbType.Decimal);
					if (row["Balanced"] == System.DBNull.Value)
					{
						prmSP[2].Value = 0;
					}
					else
					{
						prmSP[2].Value = row["Balanced"];
					}

					prmSP[3] = new SqlParameter("@debt", SqlDbType.Decimal);
					if (row["Debt"] == System.DBNull.Value)
					{
						prmSP[3].Value = 0;
					}
					else
					{
						prmSP[3].Value = row["Debt"];
					}

					prmSP[4] = new SqlParameter("@scenarioID", SqlDbType.TinyInt);
					prmSP[4].Value = scenarioID;

					// ScenDetaID identifies which detail row the procedure updates under the
					// scenario.
					prmSP[5] = new SqlParameter("@scenarioDetailID", SqlDbType.SmallInt);
					prmSP[5].Value = row["ScenDetaID"];
					
					dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sp, prmSP);					
				}			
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
			finally
			{
				arrRows=null;
				prmSP=null;
			}
		}			
		
		/// <summary>
		/// This method returns the data in the form of DataTable by passing 
		/// the order by column.
		/// </summary>
		/// <param name="orderByColumn">Column name that is used to sort to view.</param>
		/// <returns>Returns the DataTable</returns>
		internal DataTable GetMasterKeyData(string orderByColumn)
		{
			DataTable dtKeyColumns = null;
			string orderBy = "";

			try
			{
				// A column is bracketed, with ] doubled, e.g. Name]x becomes [Name]]x]; an empty or
				// blank column sends an empty name, so the default order is used.
				orderBy = orderByColumn.Trim() != "" ? "[" + orderByColumn.Replace("]", "]]") + "]" : "";
				// Quotes are doubled because the bracketed name is then passed inside a quoted
				// string literal.
				orderBy = orderBy.Replace("'", "''");
				dtKeyColumns = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) 
					+ "." + DBSettings.DBObjectOwner + ".spScenarioGetKeyRows '" + orderBy + "'");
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

			return dtKeyColumns;
		}

		/// <summary>
		/// This method deletes the data by using the master ID passed.
		/// </summary>
		/// <param name="scenarioID">Master ID to delete.</param>
		/// <returns>Returns true if deleted; otherwise false.</returns>
		internal bool DeleteMasterDetail(object scenarioID)
		{
			bool saved=false;
			IDbConnection conn=null;
			IDbTransaction trans=null;
			IDbDataParameter[] prm=new SqlParameter[2];
			string sp="";
			string errorMsg="";
			ErrorCollection errCol=null;
			
			try
			{
				errCol = new ErrorCollection();

				sp = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spScenarioDelete ";
				prm[0] = new SqlParameter("@scenarioID", SqlDbType.TinyInt);
				// Converted to int here, but the parameter is TinyInt, so IDs above 255 fail at
				// the database.
				prm[0].Value = Convert.ToInt32(scenarioID);
				prm[1] = new SqlParameter("@message", SqlDbType.VarChar, 300);
				prm[1].Direction = ParameterDirection.InputOutput;
				prm[1].Value = DBNull.Value;
				
				conn = dataLibrary.GetConnection();	  
				trans = conn.BeginTransaction();
			
				dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sp, prm);
				errorMsg = Convert.ToString(prm[1].Value);
			
				// A non-empty message means the procedure refused the delete; it is thrown as a
				// business error.
				if (errorMsg != "")
				{
					errCol.Add(errorMsg);
				}

				if (errCol.Filter(ErrorTypes.Message).Count > 0)
				{
					throw new Bralerio.AppServices.Exception.Exception(errCol);
				}

				trans.Commit();
				saved = true;
			}
			catch(Bralerio.AppServices.Exception.Exception)
			{
				throw;
			}
			catch(SqlException)
			{
				if (trans != null)
					trans.Rollback();
				throw;
			}
			catch(OleDbException)
			{
				if (trans != null)
					trans.Rollback();
				throw;
			}
			catch(System.Exception)
			{
				if (trans != null)
					trans.Rollback();
				throw;
			 }
			finally
			{
				if (trans != null)
					trans.Dispose();
				errCol=null;
			}

			return saved;
		}


		#endregion
	}
}
