/*
 * Reads and writes quotations through stored procedures in the application database that
 * DBSettings names for the DataLib's DBInUse. Reads build text commands from a procedure name and
 * integer arguments. GetDetailData returns a DataSet of five named tables: income projection,
 * investment pattern, and equity, debt and balanced recommended funds. SaveMasterDetail expects
 * those tables back under the same names. It opens one transaction, saves the master row and its
 * detail values, and takes the quotation ID from an output parameter. It then passes that ID and
 * transaction to the per-table helpers before committing. DeleteMasterDetail and SaveMasterDetail
 * roll back and rethrow on any exception; the helpers leave that to their caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

using Bralerio.Shared;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.DataAccess;

using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	using Exception = System.Exception;

	/// <summary>
	/// DAL for Quotation
	/// </summary>
	internal class  Quotation
	{
		/// <summary>
		/// The only field; every method reads the database name from its DBInUse and runs every
		/// command through it.
		/// </summary>
		private	DataLib dataLibrary = null;


		
		#region Constructor
		/// <summary>
		/// Constructor of the class which takes DataLibrary as parameter
		/// </summary>
		/// <param name="dataLib"></param>
		internal Quotation(DataLib dataLib)									
		{
			dataLibrary=dataLib;
		}// End of the constructor
		#endregion
		
		#region GetData
		/// <summary>
		/// This method is used to get the data from the database
		/// </summary>
		/// <returns>DataTable object</returns>
		internal DataTable GetData()			
		{
			DataTable dataTable=null;
			try 
			{
				// The command is plain text of the form Execute
				// <AppDBName>.<owner>.spQuotationListGet 1, with the database name resolved from
				// the DataLib's DBInUse on each call.
				dataTable=this.dataLibrary.GetDataTable("Execute "
					+ DBSettings.AppDBName(this.dataLibrary.DBInUse)
					+"."+ DBSettings.DBObjectOwner + ".spQuotationListGet 1");
			}
				// Error Handling Part
				// Databse related Error Handling
			catch(SqlException)
			{
				// Each catch rethrows with throw;, which keeps the original stack trace; the three
				// blocks behave the same, so nothing is wrapped or logged here.
				throw;
			}
				// OLE Database related Error Handling
			catch(OleDbException)
			{
				throw;
			}
				// if there are normal exception catch and throw
			catch(Exception)
			{
				throw;
			}
			return dataTable;
		}// End of the function	- GetData
		#endregion
		
		#region GetMasterRow
		/// <summary>
		/// This method is used to get the particular from the database
		/// </summary>
		/// <returns>DataRow object</returns>
		internal DataRow GetMasterRow(object quotationID)			
		{
			DataRow dataRow = null;
			DataTable dataTable = null;
			try
			{
				// Convert.ToInt32 lets quotationID be an int, a numeric string or another
				// convertible value; null converts to 0, and a non-numeric string throws
				// FormatException before any query runs.
				dataTable=this.dataLibrary.GetDataTable("Execute "+ 
					DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spQuotationGetRow " +
					Convert.ToInt32(quotationID));
				// If the procedure returns several rows, only the first is used.
				if(dataTable.Rows.Count >= 1)
				{
					dataRow = dataTable.Rows[0];
				}
				else
				{
					// When no quotation matches, a blank row with the result's columns is returned
					// instead of null. NewRow does not add it to the table, and columns without a
					// default hold DBNull. A DBNull QuotID is then sent by SaveMasterDetail as the
					// input value of @quotationID.
					dataRow = dataTable.NewRow();
				}
			}
				// Error Handling Part
				// Databse related Error Handling
			catch(SqlException)
			{
				throw;
			}
				// OLE Database related Error Handling
			catch(OleDbException)
			{
				throw;
			}
				// if there are normal exception catch and throw
			catch(Exception)
			{
				throw;
			}
			return dataRow;
		}// End of the function - GetMasterRow
		#endregion
		
		#region GetDetailData
		/// <summary>
		/// This method is used to get the Detail Data from database
		/// </summary>
		/// <returns>DataSet object</returns>
		internal DataSet GetDetailData(object quotationObj)			
		{
			DBParameters prms = null;
			DataTable incomeProjectionData=null;
			DataTable investmentPatternData=null;
			DataTable equityFundData=null;
			DataTable debtFundData=null;
			DataTable balancedFundData=null;

			DataSet quotationDetailData = new DataSet();
			
			int quotationID=0;
			int isCalledFrom = 0;

			try
			{
				// The argument has two accepted shapes: a boxed Int32 is the quotation ID itself,
				// and anything else is cast to DBParameters. Any other type throws
				// InvalidCastException, and null throws NullReferenceException at GetType.
				// Example: passing 42 gives quotationID 42 and isCalledFrom 0.
				if(quotationObj.GetType()== typeof(Int32))
				{
					quotationID = Convert.ToInt32(quotationObj);
				}
				else
				{
					prms = (DBParameters)quotationObj;
					quotationID = Convert.ToInt32(prms.Item("QuotID").Value);
					// IsCalledFrom is only forwarded as the third argument of
					// spRERecommendedFundGet; with a plain int it stays 0.
					isCalledFrom = Convert.ToInt32(prms.Item("IsCalledFrom").Value);
				}
				
				incomeProjectionData=this.dataLibrary.GetDataTable("Execute "+ 
					DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spIncomeProjectionGet " +
					quotationID);
				// These table names are the keys SaveMasterDetail looks up, including the
				// lowercase p in InvestmentpatternData. A name changed here but not there makes
				// that lookup return null.
				incomeProjectionData.TableName = "IncomeProjectionData";
				quotationDetailData.Tables.Add(incomeProjectionData);
				
				investmentPatternData=this.dataLibrary.GetDataTable("Execute "+ 
					DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spInvestmentPatternGet " +
					quotationID);
				investmentPatternData.TableName = "InvestmentpatternData";
				quotationDetailData.Tables.Add(investmentPatternData);
				// Each fund read sends the quotation ID, the category number and isCalledFrom as
				// comma-separated integers. Example: for quotation 42 passed as a plain int, the
				// equity read runs spRERecommendedFundGet 42,1,0.
				equityFundData=this.dataLibrary.GetDataTable("Execute "+ 
					DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spRERecommendedFundGet " +
					quotationID + "," + Convert.ToInt32(FundCategory.Equity) + "," + isCalledFrom);
				equityFundData.TableName = "EquityFundData";
				quotationDetailData.Tables.Add(equityFundData);

				debtFundData=this.dataLibrary.GetDataTable("Execute "+ 
					DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spRERecommendedFundGet " +
					quotationID + "," + Convert.ToInt32(FundCategory.Debt) + "," + isCalledFrom);
				debtFundData.TableName = "DebtFundData";
				quotationDetailData.Tables.Add(debtFundData);

				balancedFundData=this.dataLibrary.GetDataTable("Execute "+ 
					DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spRERecommendedFundGet " +
					quotationID + "," + Convert.ToInt32(FundCategory.Balanced) + "," + isCalledFrom);
				balancedFundData.TableName = "BalancedFundData";
				quotationDetailData.Tables.Add(balancedFundData);


			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch(Exception)
			{
				throw;
			}
			return quotationDetailData;
		}// End of the function	- 	GetDetailData
		#endregion
		
		#region  DeleteMasterDetail
		/// <summary>
		/// This method is used to delete the master and detail data in the database
		/// </summary>
		/// <returns>Bool indicating the deletion</returns>
		internal bool DeleteMasterDetail(object quotationID)			
		{
			bool isDeleted=false;
			System.Data.IDbTransaction trans=null;
			System.Data.IDbConnection connection=null;
			
			string strSql="";
			
			try
			{
				// Unlike the reads, there is no Execute prefix. SQL Server runs a procedure named
				// as the first statement of a text batch without it, so the batch is
				// <db>.<owner>.spQuotationDelete <id>.
				strSql = DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner +
					".spQuotationDelete " + Convert.ToInt32(quotationID);

				connection = this.dataLibrary.GetConnection();
				
				// The delete runs inside its own transaction, so it is either committed or rolled
				// back in the catch blocks below.
				trans = connection.BeginTransaction();
				
				this.dataLibrary.ExecuteNonQuery(trans, CommandType.Text, strSql);
				
				trans.Commit();
				
				// Set only after Commit. Every failure rethrows, so the method returns true or
				// throws and never returns false.
				isDeleted=true;
			}
				// Error Handling Part
				// Databse related Error Handling
			catch(SqlException)
			{
				// trans is still null if GetConnection or BeginTransaction threw, and then there
				// is nothing to roll back.
				if(trans != null)
				{
					trans.Rollback();
				}
				throw;
			}
				// OLE Database related Error Handling
			catch(OleDbException)
			{
				if(trans != null)
				{
					trans.Rollback();
				}
				throw;
			}
				// if there are normal exception catch and throw
			catch(Exception)
			{
				if(trans != null)
				{
					trans.Rollback();
				}
				throw;
			}
			return isDeleted;
		}// End of the function	- DeleteMasterDetai
		#endregion
		
		#region SaveMasterDetail
		/// <summary>
		/// This method is used to Save the master and detail data in the database
		/// </summary>
		/// <returns>ID of the saved quotation</returns>
		internal int SaveMasterDetail(DataRow quotationRow,
			DataSet quotationDetailData)
		{
			System.Data.IDbTransaction trans=null;
			System.Data.IDbConnection connection=null;
			int quotationID = 0;
			System.Data.IDbDataParameter[] parameters=null;
			string strSql="";
			DataTable incomeProjectionData;
			DataTable investmentPatternData;
			DataTable equityFundData;
			DataTable debtFundData;
			DataTable balancedFundData;
			try
			{
				//Save Master Data
				
				strSql = DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spQuotationSave";
				// Tables are found by name, and a missing name gives null here. The helper that
				// receives it then throws on Select, which rolls back the whole save.
				incomeProjectionData = quotationDetailData.Tables["IncomeProjectionData"];
				investmentPatternData = quotationDetailData.Tables["InvestmentpatternData"];
				equityFundData = quotationDetailData.Tables["EquityFundData"];
				debtFundData = quotationDetailData.Tables["DebtFundData"];
				balancedFundData = quotationDetailData.Tables["BalancedFundData"];
				

				parameters = new System.Data.IDbDataParameter[6];
				if(quotationRow["QuotID"] == System.DBNull.Value)
				{
					quotationID = 0;
				}
				else
				{
					quotationID = Convert.ToInt32(quotationRow["QuotID"]);
				}




				// Names, SQL types and sizes (VarChar 8 for the number, 40 for the customer name)
				// must match the signature of spQuotationSave.
				parameters[0] = new System.Data.SqlClient.SqlParameter("@quotationNumber", SqlDbType.VarChar, 8);
				parameters[1] = new System.Data.SqlClient.SqlParameter("@quotationDate", SqlDbType.SmallDateTime);
				parameters[2] = new System.Data.SqlClient.SqlParameter("@customerName", SqlDbType.VarChar, 40);
				parameters[3] = new System.Data.SqlClient.SqlParameter("@quotType", SqlDbType.Int);
				parameters[4] = new System.Data.SqlClient.SqlParameter("@quotationID", SqlDbType.Int);
				parameters[5] = new System.Data.SqlClient.SqlParameter("@userID", SqlDbType.Int);


				parameters[0].Value = quotationRow["QuotNumb"];
				parameters[1].Value = quotationRow["QuotDate"];
				parameters[2].Value = quotationRow["CustName"];
				// @quotType is fixed at 1 on every save; the row supplies no value for it.
				parameters[3].Value = 1;
				// InputOutput lets one parameter carry the row's QuotID in (DBNull for a new row)
				// and the stored quotation's ID back out.
				parameters[4].Direction = ParameterDirection.InputOutput;
				parameters[4].Value = quotationRow["QuotID"];
				parameters[5].Value = quotationRow["ModiBy"];			
				

				connection = this.dataLibrary.GetConnection();
				
				// One transaction spans the master save, the detail save and every child table, so
				// a failure in any step undoes all of them.
				trans = connection.BeginTransaction();
				    					
				this.dataLibrary.ExecuteNonQuery(trans, 
					CommandType.StoredProcedure,strSql, parameters);

				// Read after the call, this ID keys every detail and child write below and is also
				// the return value. If the procedure leaves it DBNull, Convert.ToInt32 throws and
				// the save rolls back.
				quotationID = Convert.ToInt32(parameters[4].Value);

				strSql = DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spQuotationDetaSave";

				
				// The detail procedure takes 21 values from the same master row. The array index,
				// parameter name and row column must stay aligned when a field is added or moved.
				parameters = new System.Data.IDbDataParameter[21];
				parameters[0] = new System.Data.SqlClient.SqlParameter("@quotationID", SqlDbType.Int);
				parameters[1] = new System.Data.SqlClient.SqlParameter("@presentAge", SqlDbType.TinyInt);
				parameters[2] = new System.Data.SqlClient.SqlParameter("@retirementAge", SqlDbType.TinyInt);
				parameters[3] = new System.Data.SqlClient.SqlParameter("@grossIncome", SqlDbType.Int);
				parameters[4] = new System.Data.SqlClient.SqlParameter("@taxRate", SqlDbType.Decimal);
				parameters[5] = new System.Data.SqlClient.SqlParameter("@taxAmount", SqlDbType.Int);
				parameters[6] = new System.Data.SqlClient.SqlParameter("@netIncome", SqlDbType.Int);
				parameters[7] = new System.Data.SqlClient.SqlParameter("@basicExpenses", SqlDbType.Int);
				parameters[8] = new System.Data.SqlClient.SqlParameter("@lifestyleExpenses", SqlDbType.Int);
				parameters[9] = new System.Data.SqlClient.SqlParameter("@basicExpInflationRate", SqlDbType.Decimal);
				parameters[10] = new System.Data.SqlClient.SqlParameter("@lifestyleExpInflationRate", SqlDbType.Decimal);
				parameters[11] = new System.Data.SqlClient.SqlParameter("@surplusIncome", SqlDbType.Int);
				parameters[12] = new System.Data.SqlClient.SqlParameter("@insurancePremium", SqlDbType.Int);
				
				parameters[13] = new System.Data.SqlClient.SqlParameter("@securedInvestment", SqlDbType.Int);
				parameters[14] = new System.Data.SqlClient.SqlParameter("@balance", SqlDbType.Int);
				parameters[15] = new System.Data.SqlClient.SqlParameter("@balanceforMF", SqlDbType.Decimal);
				parameters[16] = new System.Data.SqlClient.SqlParameter("@scenarioID", SqlDbType.Decimal);

				parameters[17] = new System.Data.SqlClient.SqlParameter("@fundRecommendations", SqlDbType.Decimal);
				parameters[18] = new System.Data.SqlClient.SqlParameter("@scenarioProjection", SqlDbType.Decimal);
				parameters[19] = new System.Data.SqlClient.SqlParameter("@graphs", SqlDbType.Decimal);
				parameters[20] = new System.Data.SqlClient.SqlParameter("@userID", SqlDbType.Decimal);

				
				parameters[0].Value = quotationID;
				parameters[1].Value = quotationRow["PresAge"];
				parameters[2].Value = quotationRow["RetiAge"];
				parameters[3].Value = quotationRow["GrosInco"];
				parameters[4].Value = quotationRow["TaxRate"];
				parameters[5].Value = quotationRow["TaxAmou"];
				parameters[6].Value = quotationRow["NettInco"];
				parameters[7].Value = quotationRow["BasicExpe"];
				parameters[8].Value = quotationRow["LifeStylExpe"];
				parameters[9].Value = quotationRow["BasiInflRate"];
				parameters[10].Value = quotationRow["LifeStylInflRate"];
				parameters[11].Value = quotationRow["SurpInco"];
				parameters[12].Value = quotationRow["InsuPrem"];

				parameters[13].Value = quotationRow["SecuInve"];
				parameters[14].Value = quotationRow["BalaAvai"];
				parameters[15].Value = quotationRow["MFInveBudgPC"];
				parameters[16].Value = quotationRow["ScenID"];
				parameters[17].Value = quotationRow["FundReco"];
				parameters[18].Value = quotationRow["ScenProj"];
				parameters[19].Value = quotationRow["Graphs"];
				parameters[20].Value = quotationRow["ModiBy"];


			
				this.dataLibrary.ExecuteNonQuery(trans, 
					CommandType.StoredProcedure,strSql, parameters);

				// Child tables are written in this order after the master and detail rows exist,
				// all on the same transaction. The fund overload used here takes a category and
				// replaces that category's stored selection.
				SaveIncomeProjection(quotationID, incomeProjectionData, trans);
				SaveInvestmentPattern(quotationID, investmentPatternData, trans);
				SaveRecommendedFunds(quotationID, equityFundData, FundCategory.Equity, trans);
				SaveRecommendedFunds(quotationID, debtFundData, FundCategory.Debt, trans);
				SaveRecommendedFunds(quotationID, balancedFundData, FundCategory.Balanced, trans);
					
				trans.Commit();

				return quotationID;				
			}
				// Error Handling Part
				// Databse related Error Handling
			catch(SqlException)
			{
				// Rolls back the master, detail and any child writes already made, then rethrows
				// the original exception.
				if(trans != null)
				{
					trans.Rollback();
				}
				throw;
			}
				// OLE Database related Error Handling
			catch(OleDbException)
			{
				if(trans != null)
				{
					trans.Rollback();
				}
				throw;
			}
				// if there are normal exception catch and throw
			catch(Exception)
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
					trans = null;
				}
				parameters = null;
			}
		}
		#endregion
		#region SaveIncomeProjection
		private void SaveIncomeProjection(int quotationID, DataTable incomeProjectionData, 
			System.Data.IDbTransaction trans)			
		{
			DataRow[] incomeProjectionRows = null;
			
			string strSql = "";
			System.Data.IDbDataParameter[] parameters=null;

			try
			{
				// Rows still marked Existing are filtered out by a DataTable expression comparing
				// RowStatus with the enum's byte value, so only rows of other statuses reach the
				// loop.
				incomeProjectionRows = incomeProjectionData.Select(
					"RowStatus <> " + Convert.ToByte(RowStatus.Existing));
			
				
				strSql = DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spIncomeProjectionSave";
				
				
				// The parameter array is built once and its values are overwritten for each row.
				parameters = new System.Data.IDbDataParameter[5];
				
				parameters[0] = new System.Data.SqlClient.SqlParameter("@ageFrom", SqlDbType.TinyInt);
				parameters[1] = new System.Data.SqlClient.SqlParameter("@ageTo", SqlDbType.TinyInt);
				parameters[2] = new System.Data.SqlClient.SqlParameter("@growth", SqlDbType.Decimal);
				parameters[3] = new System.Data.SqlClient.SqlParameter("@quotationID", SqlDbType.Int);
				parameters[4] = new System.Data.SqlClient.SqlParameter("@incomeProjectionID", SqlDbType.Int);

								foreach(DataRow dataRow in incomeProjectionRows)
				{

					// New and Modified rows both go to spIncomeProjectionSave with their
					// IncoProjID; any other status left after the filter is handled as a deletion.
					if(Convert.ToByte(dataRow["RowStatus"]) == Convert.ToByte(RowStatus.New) || 
						Convert.ToByte(dataRow["RowStatus"]) == Convert.ToByte(RowStatus.Modified))
					{
						parameters[0].Value = dataRow["AgeFrom"];
						parameters[1].Value = dataRow["AgeTo"];
						// A blank growth is sent as 0 rather than DBNull.
						if(dataRow["Growth"] == System.DBNull.Value)
						{
							parameters[2].Value = 0;
						}
						else
						{
							parameters[2].Value = dataRow["Growth"];
						}
						parameters[3].Value = quotationID;
						parameters[4].Value = dataRow["IncoProjID"];
						
						this.dataLibrary.ExecuteNonQuery(trans, 
							CommandType.StoredProcedure,strSql, parameters);
					}
					else
					{
						// A row whose ID is DBNull or 0 has no stored counterpart, so no delete is
						// issued for it.
						if(dataRow["IncoProjID"] != System.DBNull.Value)
						{
							if(Convert.ToInt32(dataRow["IncoProjID"])!=0)
							{
								this.dataLibrary.ExecuteNonQuery(trans, CommandType.Text, "Execute "+ 
									DBSettings.AppDBName(this.dataLibrary.DBInUse)+
									"."+ DBSettings.DBObjectOwner + ".spIncomeProjectionDelete " 
									+ Convert.ToInt32(dataRow["IncoProjID"]));
							}
						}
					}
				}

			}
				// Error Handling Part
				// Databse related Error Handling
			catch(SqlException)
			{
				throw;
			}
				// OLE Database related Error Handling
			catch(OleDbException)
			{
				throw;
			}
				// if there are normal exception catch and throw
			catch(Exception)
			{
				throw;
			}
			finally
			{
				parameters = null;
			}
		}
		#endregion
		#region SaveInvestmentPattern
		private void SaveInvestmentPattern(int quotationID, DataTable investmentPatternData, 
			System.Data.IDbTransaction trans)			
		{
			DataRow[] investmentPatternRows = null;
			
			string strSql = "";
			System.Data.IDbDataParameter[] parameters=null;

			try
			{
				// Select with no filter returns every row. Unlike SaveIncomeProjection, Existing
				// rows are skipped by the branches below rather than by a filter. Only an explicit
				// Deleted status leads to a delete.
				investmentPatternRows = investmentPatternData.Select();
			
				
				strSql = DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spInvestmentPatternSave";
				
				
				parameters = new System.Data.IDbDataParameter[5];
				
				parameters[0] = new System.Data.SqlClient.SqlParameter("@ageFrom", SqlDbType.TinyInt);
				parameters[1] = new System.Data.SqlClient.SqlParameter("@ageTo", SqlDbType.TinyInt);
				parameters[2] = new System.Data.SqlClient.SqlParameter("@riskAppetiteID", SqlDbType.TinyInt);
				parameters[3] = new System.Data.SqlClient.SqlParameter("@quotationID", SqlDbType.Int);
				parameters[4] = new System.Data.SqlClient.SqlParameter("@investmentpatternID", SqlDbType.Int);

				foreach(DataRow dataRow in investmentPatternRows)
				{

					if(Convert.ToByte(dataRow["RowStatus"]) == Convert.ToByte(RowStatus.New) || 
						Convert.ToByte(dataRow["RowStatus"]) == Convert.ToByte(RowStatus.Modified))
					{
						parameters[0].Value = dataRow["AgeFrom"];
						parameters[1].Value = dataRow["AgeTo"];
						parameters[2].Value = dataRow["RiskAppeID"];
						parameters[3].Value = quotationID;
						parameters[4].Value = dataRow["InvePattID"];
						
						this.dataLibrary.ExecuteNonQuery(trans, 
							CommandType.StoredProcedure,strSql, parameters);
					}
					else if(Convert.ToByte(dataRow["RowStatus"]) == Convert.ToByte(RowStatus.Deleted))
					{
						// Deleted rows whose InvePattID is DBNull or 0 are skipped.
						if(dataRow["InvePattID"] != System.DBNull.Value)
						{
							if(Convert.ToInt32(dataRow["InvePattID"])!=0)
							{
								this.dataLibrary.ExecuteNonQuery(trans, CommandType.Text, "Execute "+ 
									DBSettings.AppDBName(this.dataLibrary.DBInUse)+
									"."+ DBSettings.DBObjectOwner + ".spInvestmentPatternDelete " 
									+ Convert.ToInt32(dataRow["InvePattID"]));
							}
						}
					}
				}

			}
				// Error Handling Part
				// Databse related Error Handling
			catch(SqlException)
			{
				throw;
			}
				// OLE Database related Error Handling
			catch(OleDbException)
			{
				throw;
			}
				// if there are normal exception catch and throw
			catch(Exception)
			{
				throw;
			}
			finally
			{
				parameters = null;
			}
		}
		#endregion
		#region SaveRecommendedFunds
		/// <summary>
		/// Full replace for one category: the stored selected rows are read inside the transaction
		/// and deleted, then every ticked row in the passed table is inserted again.
		/// </summary>
		private void SaveRecommendedFunds(int quotationID, DataTable recommendedFundData,
			FundCategory fundCategory, System.Data.IDbTransaction trans)
		{
			DataRow[] RecommendedFundRows = null;
			
			string strSql = "";
			System.Data.IDbDataParameter[] parameters=null;
			DataTable recommendedFundTable = null;
			try
			{
				// The stored selection is read through the transaction, so it reflects writes made
				// earlier in this save. Only two arguments are passed here, unlike the three in
				// GetDetailData.
				recommendedFundTable = this.dataLibrary.GetDataTable(trans, 
					"Execute "+ DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spRERecommendedFundGet " 
					+ quotationID + "," + Convert.ToInt32(fundCategory));
				// Select is a column name inside the filter expression. Only ticked rows that
				// carry a QuotID are deleted, each by its RecoID.
				RecommendedFundRows = recommendedFundTable.Select(
					"Select = 1 AND QuotID  IS Not null");
				
				// Example: if the stored ticked funds are 5 and 7 and the passed table ticks 7 and
				// 9, both stored rows are deleted by RecoID. Funds 7 and 9 are then inserted,
				// leaving 7 and 9.
				foreach(DataRow dataRow in  RecommendedFundRows)
				{
					if(dataRow["RecoID"] != System.DBNull.Value)
					{
						this.dataLibrary.ExecuteNonQuery(trans, CommandType.Text,
							"Execute "+ DBSettings.AppDBName(this.dataLibrary.DBInUse)+
							"."+ DBSettings.DBObjectOwner + ".spRecommendedFundDelete " 
							+ Convert.ToInt32(dataRow["RecoID"]));
					}
				} 
				
				strSql = DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spRecommendedFundSave";
				parameters = new System.Data.IDbDataParameter[2];

				
				// Only the ticked rows (Select = 1) are inserted; an empty table or one with no
				// ticked row leaves the category with no funds.
				foreach (DataRow dataRow in recommendedFundData.Select("Select = 1"))
				{
					
					// New parameter objects are created for every row, so no parameter instance is
					// shared between executions.
					parameters[0] = new System.Data.SqlClient.SqlParameter("@quotationID", 
						SqlDbType.Int);
					parameters[1] = new System.Data.SqlClient.SqlParameter("@fundID", 
						SqlDbType.Int);
					parameters[0].Value = quotationID;
					parameters[1].Value = dataRow["FundID"];

					this.dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure,
						strSql, parameters);
				}
			}
				// Error Handling Part
				// Databse related Error Handling
			catch(SqlException)
			{
				throw;
			}
				// OLE Database related Error Handling
			catch(OleDbException)
			{
				throw;
			}
				// if there are normal exception catch and throw
			catch(Exception)
			{
				throw;
			}
			finally
			{
				parameters = null;
			}
		}
		#endregion
		#region SaveRecommendedFunds
		private void SaveRecommendedFunds(int quotationID, DataTable recommendedFundData,
			System.Data.IDbTransaction trans)			
		{
			DataRow[] RecommendedFundRowsAdd = null;
			DataRow[] RecommendedFundRowsDelete = null;
			
			string strSql = "";
			System.Data.IDbDataParameter[] parameters=null;

			try
			{

				strSql = DBSettings.AppDBName(this.dataLibrary.DBInUse)+
					"."+ DBSettings.DBObjectOwner + ".spRecommendedFundSave";
				
				
				parameters = new System.Data.IDbDataParameter[2];
				// This overload applies a difference instead of a full replace: ticked rows
				// without a QuotID are inserted, and unticked rows with a QuotID are deleted.
				// Example: stored funds are 5 and 7, and the user unticks 7 and ticks 9. Fund 9 is
				// inserted and fund 7 is deleted by RecoID, leaving 5 and 9.
				RecommendedFundRowsAdd = recommendedFundData.Select(
					"Select = 1 AND QuotID  IS null");
				RecommendedFundRowsDelete = recommendedFundData.Select(
					"Select = 0 AND QuotID  IS Not null");

				foreach(DataRow dataRow in RecommendedFundRowsAdd)
				{
					
					parameters[0] = new System.Data.SqlClient.SqlParameter("@quotationID", SqlDbType.Int);
					parameters[1] = new System.Data.SqlClient.SqlParameter("@fundID", SqlDbType.Int);


					parameters[0].Value = quotationID;
					parameters[1].Value = dataRow["FundID"];

						
					this.dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure,
								strSql, parameters);
				}

				foreach(DataRow dataRow in RecommendedFundRowsDelete)
				{
					// RecoID is converted directly. A DBNull RecoID in an unticked row that has a
					// QuotID makes Convert.ToInt32 throw InvalidCastException, which propagates to
					// the caller.
					this.dataLibrary.ExecuteNonQuery(trans, CommandType.Text,
						"Execute "+ DBSettings.AppDBName(this.dataLibrary.DBInUse)+
						"."+ DBSettings.DBObjectOwner + ".spRecommendedFundDelete " 
						+ Convert.ToInt32(dataRow["RecoID"]));
				}

			}
				// Error Handling Part
				// Databse related Error Handling
			catch(SqlException)
			{
				throw;
			}
				// OLE Database related Error Handling
			catch(OleDbException)
			{
				throw;
			}
				// if there are normal exception catch and throw
			catch(Exception)
			{
				throw;
			}
			finally
			{
				parameters = null;
			}
		}
		#endregion

		/// <summary>
		/// Byte-backed values sent through Convert.ToInt32 as the category argument of the fund
		/// procedures: Equity goes out as 1, Debt as 2 and Balanced as 3.
		/// </summary>
		private enum FundCategory : byte
		{
			Equity = 1,
			Debt = 2,
			Balanced = 3
		}
	}// End of the class	- Quotation
}// End of the namespace
