/*
 * Reads and saves goal-based financial plans and UltraTarang plans in SQL Server through one
 * DataLib. Readers run stored procedures and name the returned tables by position. Savers open one
 * transaction, save the master row through an InputOutput @PlanID parameter to learn the plan id,
 * delete that plan's old detail rows, then insert each detail row, committing only if every step
 * succeeds. Savers look detail tables up by the names the readers give them, so a dataset that was
 * read can be edited and passed back. Most database-calling internal methods dispose the library
 * and null the field in a finally block.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

using Bralerio.AppServices.Exception;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	// Summary description for goalbaseplanning.
	internal class GoalBasePlanning
	{
		/// <summary>
		/// The single data library that every method here uses for connections and commands. Most
		/// internal methods dispose it and set it to null when they finish, so a later call on the
		/// same instance finds it null; create a new instance for each such call.
		/// </summary>
		private Bralerio.Shared.DataAccess.DataLib dataLibrary	= null;

		/// <summary>
		/// Keeps the caller's DataLib reference. This class then owns it and releases it in the
		/// finally blocks below.
		/// </summary>
		internal GoalBasePlanning(Bralerio.Shared.DataAccess.DataLib dataLib)
		{
			dataLibrary = dataLib;
		}

		// Formats a procedure argument as a quoted string literal; null is passed as an omitted argument.
		private static string ToSqlLiteral(object value)
		{
			// DBNull.Value is treated like null, so a DataRow value that is DBNull also leaves the
			// argument out and the command ends right after the procedure name.
			if (value == null || value == System.DBNull.Value)
				return string.Empty;

			// Single quotes are doubled so that the whole value stays inside one N'...' literal.
			// For example, 42 gives N'42' and a'b gives N'a''b'.
			return "N'" + value.ToString().Replace("'", "''") + "'";
		}

		/// <summary>
		/// Returns null without calling the database, so callers must handle a null table.
		/// </summary>
		internal System.Data.DataTable GetQuotationData()
		{
			return null;

		}

		/// <summary>
		/// Loads one goal plan's master record, or an empty row shaped like it when the plan is not
		/// found.
		/// </summary>
		internal DataRow GetMasterRow(object planID)
		{
			DataTable dtPlanMast = null;
		
			try
			{
				// Builds a text command such as Execute <db>.<owner>.spGoalPlanMastGet N'42'. The
				// database name comes from the library's DBInUse setting, and the argument comes
				// from ToSqlLiteral.
				dtPlanMast =  dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalPlanMastGet " + ToSqlLiteral(planID));

				// Only the first row is returned. With no rows, NewRow gives a detached row with
				// the table's columns at their default values, so callers can still read columns
				// by name.
				if (dtPlanMast.Rows.Count > 0)
					return dtPlanMast.Rows[0];
				else 
					return dtPlanMast.NewRow();
									
			}
			catch(SqlException)
			{
				// Each catch rethrows the exception unchanged and keeps its stack; the finally
				// block still runs and releases the library.
				throw;
			}
			catch(System.Data.OleDb.OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				// Disposing here ends this instance's use of the library. The null check lets the
				// finally block run safely even if the field was already cleared.
				if(dataLibrary != null)
				{
					dataLibrary.Dispose();		
					dataLibrary = null;
				}

			}

		}

		/// <summary>
		/// Returns null without calling the database.
		/// </summary>
		internal DataTable GetData()
		{
			return null;
		}
		/// <summary>
		/// Loads every detail table of a goal plan in one procedure call and names each table.
		/// SaveExistingInvestment looks these tables up by the same names.
		/// </summary>
		internal DataSet GetDetailData(object planID, int scenID)
		{
			DataSet dsPlanDetails = null;

			try
			{
				// ExecuteDataset with CommandType.Text runs the Execute statement as written, with
				// the plan id quoted by ToSqlLiteral.
				dsPlanDetails =  dataLibrary.ExecuteDataset(CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalPlanDetails " + ToSqlLiteral(planID));

				// Tables are named by position, so the procedure must return at least 14 result
				// sets in this order. If it returns fewer, the indexer throws
				// IndexOutOfRangeException and no dataset is returned.
				dsPlanDetails.Tables[0].TableName = "ExistInvInMF";
				dsPlanDetails.Tables[1].TableName = "ExistInvInLifeInsurance";
				dsPlanDetails.Tables[2].TableName = "ExistInvInFixInv";
				// SaveInvestmentInGold reads ExistInvInGoal by this name. It takes quantities from
				// row 0 and estimated present values from row 1.
				dsPlanDetails.Tables[3].TableName = "ExistInvInGoal";
				dsPlanDetails.Tables[4].TableName = "ExistInvInStock";
				dsPlanDetails.Tables[5].TableName = "ExistInvInOther";
				dsPlanDetails.Tables[6].TableName = "InvRecoFutu";
				dsPlanDetails.Tables[7].TableName = "InvePlanning";
				dsPlanDetails.Tables[8].TableName = "ActiSummary";
				// GoldRate, LumpSumFundPer, SIPFundPer, ModelPortFolio and ActiSummary are named
				// for readers of the dataset. SaveExistingInvestment does not look any of them up.
				dsPlanDetails.Tables[9].TableName = "GoldRate";
				dsPlanDetails.Tables[10].TableName = "LumpSumFundPer";
				dsPlanDetails.Tables[11].TableName = "SIPFundPer";
				dsPlanDetails.Tables[12].TableName = "ModelPortFolio"; 
				// CustomizedGoalDetails is saved row by row by SaveGoalCustomized, so its rows
				// must carry every column that method reads.
				dsPlanDetails.Tables[13].TableName = "CustomizedGoalDetails";



			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				// The library is released even on success, so the dataset must be fully loaded
				// before this point, which it is once ExecuteDataset returns.
				if(dataLibrary != null)
				{
					dataLibrary.Dispose();		
					dataLibrary = null;
				}

			}

			// If an exception was thrown, this line is not reached; on success it returns the
			// dataset with all 14 tables named.
			return dsPlanDetails;
		}


		/// <summary>
		/// Same pattern as GetDetailData, but for customized goal plans. It reads five result sets
		/// from a different procedure.
		/// </summary>
		internal DataSet GetDetailDataCS(object planID, int scenID)
		{
			DataSet dsPlanDetails = null;

			try
			{
				dsPlanDetails =  dataLibrary.ExecuteDataset(CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCustomizedGoalPlanDetails " + ToSqlLiteral(planID));

				// The procedure must return at least five result sets in this order, or naming
				// stops with IndexOutOfRangeException.
				dsPlanDetails.Tables[0].TableName = "GoalList";
				dsPlanDetails.Tables[1].TableName = "ExistingInvestments";
				dsPlanDetails.Tables[2].TableName = "RecommendedInvestments";
				dsPlanDetails.Tables[3].TableName = "ExistingInvestmentsMaturity";
				dsPlanDetails.Tables[4].TableName = "RecommendedSchemes";

			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				if(dataLibrary != null)
				{
					dataLibrary.Dispose();		
					dataLibrary = null;
				}

			}

			return dsPlanDetails;
		}

		internal DataTable GetScenarioDetail(int scenID)
		{
			//not needed here!!!!!
			return null;
		}



		/// <summary>
		/// Saves a goal plan's master row and all its detail tables as one unit and returns the
		/// plan id. For a new plan, the id is the one the database assigns.
		/// </summary>
		internal int SaveMasterDetail(System.Data.DataRow quotationRow, System.Data.DataSet quotationDetailData)
		{
			IDbTransaction trans	= null;
			IDbConnection conn		= null;
			int planID				= 0;

			try
			{
				// BeginTransaction needs an open connection, so GetConnection must return one
				// already open. Every command below passes this transaction so that all of them
				// commit or roll back together.
				conn				= dataLibrary.GetConnection();
				trans				= conn.BeginTransaction();

				// The master row is saved first because the detail rows need its plan id. A new
				// plan only gets that id from the procedure's output parameter.
				planID				= SaveGoalPlanMast(quotationRow, trans);

				// The plan's old detail rows are cleared before the insert, so a re-save replaces
				// the details instead of adding to them. The delete is rolled back with everything
				// else if a later insert fails.
				DeleteRecordIfExist(planID, trans);



				// If any detail table is missing from quotationDetailData, the save throws there
				// and the whole plan, master row included, is rolled back.
				SaveExistingInvestment(planID, quotationDetailData, trans);  // Save existinginvestSave 
																				
				// Commit is reached only after the master row, the delete and every detail insert
				// have succeeded.
				trans.Commit();

				return planID;
			}

				//for any reason if exception is thrown, Rollback the transaction and 
				//throw it to the caller.
			catch(SqlException)
			{
				// trans is null only when GetConnection or BeginTransaction failed, in which case
				// there is nothing to roll back.
				if(trans != null)
				{
					trans.Rollback();											
				}
				throw;
			}
			catch(System.Data.OleDb.OleDbException)
			{
				if(trans != null)
				{
					trans.Rollback();											
				}
				throw;
			}
			catch
			{

				if(trans != null)
				{
					trans.Rollback();	
				}
				throw;
			}
			finally
			{
				// Runs after either commit or rollback, so the library is released only once the
				// transaction has ended.
				if(dataLibrary != null)
				{
					dataLibrary.Dispose();		
					dataLibrary = null;
				}
			
			}
		}

		/// <summary>
		/// Removes the detail rows already stored for a plan, inside the caller's transaction.
		/// </summary>
		private void DeleteRecordIfExist(int planID, IDbTransaction trans)
		{
			string commandText					= "";

			try
			{
				// There is no Execute keyword here. SQL Server runs a bare procedure name when it
				// is the first statement of a batch. planID is an int, so plan 57 gives
				// <db>.<owner>.spGoalUpdateDelete 57 with no quoting.
				commandText						= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalUpdateDelete " + planID;

				// Runs on the caller's transaction, so the delete stays uncommitted until
				// SaveMasterDetail commits.
				dataLibrary.ExecuteNonQuery(
					trans,
					CommandType.Text,
					commandText);

			} 
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
			}
		}

		/// <summary>
		/// Inserts or updates the goal plan master row through spGoalPlanMastSave and returns the
		/// plan id that the procedure reports back.
		/// </summary>
		private int SaveGoalPlanMast(System.Data.DataRow quotationRow, IDbTransaction trans)
		{
			IDbDataParameter[] paramSavGoalPlan			= null;
			string commandText							= "";	
			int planID									= 0;

			try
			{
				commandText								= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalPlanMastSave";

				// The array holds exactly 47 parameters, and every index from 0 to 46 is filled
				// below. Adding a procedure argument means growing the array and adding its index.
				paramSavGoalPlan						= new IDbDataParameter[47];

				//get it before calling. This is required only if a new quotation 
				//is added and chained with detail records. After this the id is 
				//retrieved from the parameter.


					if(quotationRow["PlanID"] == System.DBNull.Value)
					{
						// A DBNull PlanID marks a plan that is not saved yet.
						planID						= 0;
					} 
					else
					{
						// The local planID set here is replaced after execution by the value the
						// procedure writes back. The procedure itself receives the raw column
						// value through parameter 0.
						planID						= System.Convert.ToInt32(quotationRow["PlanID"]);
					}

					///add master planning input!


				paramSavGoalPlan[0]					= new SqlParameter("@PlanID", SqlDbType.Int);
				// InputOutput lets the procedure take an existing id in and hand back the stored
				// id, including a newly assigned one when DBNull was sent.
				paramSavGoalPlan[0].Direction		= ParameterDirection.InputOutput;
				paramSavGoalPlan[0].Value			= quotationRow["PlanID"];

				paramSavGoalPlan[1]					= new SqlParameter("@PlanRefeNumb", SqlDbType.VarChar);
				// VarChar parameters are given no size, so SqlClient takes the size from each
				// value and nothing is cut off on the client side.
				paramSavGoalPlan[1].Value			= quotationRow["PlanRefeNumb"];

				paramSavGoalPlan[2]					= new SqlParameter("@CustName", SqlDbType.VarChar);
				paramSavGoalPlan[2].Value			= quotationRow["CustName"];

				paramSavGoalPlan[3]					= new SqlParameter("@MembID", SqlDbType.Int);
				paramSavGoalPlan[3].Value			= quotationRow["MembID"];

				paramSavGoalPlan[4]					= new SqlParameter("@GoalRealAftrYear", SqlDbType.Int);
				paramSavGoalPlan[4].Value			= quotationRow["GoalRealAftrYear"];

				paramSavGoalPlan[5]					= new SqlParameter("@PlanDate", SqlDbType.DateTime);
				paramSavGoalPlan[5].Value			= quotationRow["PlanDate"];

				paramSavGoalPlan[6]					= new SqlParameter("@GoalID", SqlDbType.Int);
				paramSavGoalPlan[6].Value			= quotationRow["GoalID"];

				paramSavGoalPlan[7]					= new SqlParameter("@GoalTitl", SqlDbType.VarChar);
				paramSavGoalPlan[7].Value			= quotationRow["GoalTitl"];

				paramSavGoalPlan[8]					= new SqlParameter("@GoalType", SqlDbType.VarChar);
				paramSavGoalPlan[8].Value			= quotationRow["GoalType"];

				paramSavGoalPlan[9]					= new SqlParameter("@GoalStarYear", SqlDbType.Int);
				paramSavGoalPlan[9].Value			= quotationRow["GoalStarYear"];

				paramSavGoalPlan[10]				= new SqlParameter("@GoalEndYear", SqlDbType.Int);
				paramSavGoalPlan[10].Value			= quotationRow["GoalEndYear"];

				paramSavGoalPlan[11]				= new SqlParameter("@IncoFreq", SqlDbType.VarChar);
				paramSavGoalPlan[11].Value			= quotationRow["IncoFreq"];

				paramSavGoalPlan[12]				= new SqlParameter("@PresValu", SqlDbType.Float);
				paramSavGoalPlan[12].Value			= quotationRow["PresValu"];

				paramSavGoalPlan[13]				= new SqlParameter("@InflRate", SqlDbType.Float);
				paramSavGoalPlan[13].Value			= quotationRow["InflRate"];

				paramSavGoalPlan[14]				= new SqlParameter("@FutuValu", SqlDbType.Float);
				paramSavGoalPlan[14].Value			= quotationRow["FutuValu"];

				paramSavGoalPlan[15]				= new SqlParameter("@GoalProt", SqlDbType.Bit);
				paramSavGoalPlan[15].Value			= quotationRow["GoalProt"];

				paramSavGoalPlan[16]				= new SqlParameter("@CustRiskProfID", SqlDbType.Int);
				paramSavGoalPlan[16].Value			= quotationRow["CustRiskProfID"];

				paramSavGoalPlan[17]				= new SqlParameter("@LumpInveBudg", SqlDbType.Float);
				paramSavGoalPlan[17].Value			= quotationRow["LumpInveBudg"];

				paramSavGoalPlan[18]				= new SqlParameter("@ReguSaviTerm", SqlDbType.Int);
				paramSavGoalPlan[18].Value			= quotationRow["ReguSaviTerm"];

				paramSavGoalPlan[19]				= new SqlParameter("@EquiAllo", SqlDbType.Float);
				paramSavGoalPlan[19].Value			= quotationRow["EquiAllo"];

				paramSavGoalPlan[20]				= new SqlParameter("@DebAllo", SqlDbType.Float);
				paramSavGoalPlan[20].Value			= quotationRow["DebAllo"];

				paramSavGoalPlan[21]				= new SqlParameter("@ExpeEquiRetu", SqlDbType.Float);
				paramSavGoalPlan[21].Value			= quotationRow["ExpeEquiRetu"];

				paramSavGoalPlan[22]				= new SqlParameter("@ExpeDebtRetu", SqlDbType.Float);
				paramSavGoalPlan[22].Value			= quotationRow["ExpeDebtRetu"];

				paramSavGoalPlan[23]				= new SqlParameter("@GoldRate", SqlDbType.Float);
				paramSavGoalPlan[23].Value			= quotationRow["GoldRate"];

				paramSavGoalPlan[24]				= new SqlParameter("@GoldGrowRate", SqlDbType.Float);
				paramSavGoalPlan[24].Value			= quotationRow["GoldGrowRate"];

				paramSavGoalPlan[25]				= new SqlParameter("@MappStatus", SqlDbType.Bit);
				paramSavGoalPlan[25].Value			= quotationRow["MappStatus"];

				paramSavGoalPlan[26]				= new SqlParameter("@ExisInvePer", SqlDbType.Int);
				paramSavGoalPlan[26].Value			= quotationRow["ExisInvePer"];

				paramSavGoalPlan[27]				= new SqlParameter("@TotalInveMadeWithExstInv", SqlDbType.Float);
				paramSavGoalPlan[27].Value			= quotationRow["TotalInveMadeWithExstInv"];

				paramSavGoalPlan[28]				= new SqlParameter("@MappDate", SqlDbType.DateTime);
				paramSavGoalPlan[28].Value			= quotationRow["MappDate"];

				paramSavGoalPlan[29]				= new SqlParameter("@ReviewDate", SqlDbType.DateTime);
				paramSavGoalPlan[29].Value			= quotationRow["ReviewDate"];

				paramSavGoalPlan[30]				= new SqlParameter("@InveAge", SqlDbType.Int);
				paramSavGoalPlan[30].Value			= quotationRow["InveAge"];

				paramSavGoalPlan[31]				= new SqlParameter("@IncoStarAge", SqlDbType.Int);
				paramSavGoalPlan[31].Value			= quotationRow["IncoStarAge"];

				paramSavGoalPlan[32]				= new SqlParameter("@IncoEndAge", SqlDbType.Int);
				paramSavGoalPlan[32].Value			= quotationRow["IncoEndAge"];

				paramSavGoalPlan[33]				= new SqlParameter("@IncomGrowRate", SqlDbType.Float);
				paramSavGoalPlan[33].Value			= quotationRow["IncomGrowRate"];

				paramSavGoalPlan[34]				= new SqlParameter("@LegCreated", SqlDbType.Float);
				paramSavGoalPlan[34].Value			= quotationRow["LegCreated"];

				paramSavGoalPlan[35]				= new SqlParameter("@LumpsumAtRetiremt", SqlDbType.Float);
				paramSavGoalPlan[35].Value			= quotationRow["LumpsumAtRetiremt"];

				paramSavGoalPlan[36]				= new SqlParameter("@TargetCorpus", SqlDbType.Float);
				paramSavGoalPlan[36].Value			= quotationRow["TargetCorpus"];

				paramSavGoalPlan[37]				= new SqlParameter("@EquiAlloAtInco", SqlDbType.Float);
				paramSavGoalPlan[37].Value			= quotationRow["EquiAlloAtInco"];

				paramSavGoalPlan[38]				= new SqlParameter("@DebtAlloAtInco", SqlDbType.Float);
				paramSavGoalPlan[38].Value			= quotationRow["DebtAlloAtInco"];

				paramSavGoalPlan[39]				= new SqlParameter("@IncoGrowRate", SqlDbType.Float);
				paramSavGoalPlan[39].Value			= quotationRow["IncoGrowRate"];

				paramSavGoalPlan[40]				= new SqlParameter("@IncoType", SqlDbType.VarChar);
				paramSavGoalPlan[40].Value			= quotationRow["IncoType"];

				// Column names and parameter names differ here: the row's ModeLSID feeds @ModeLS.
				// Renaming either side means changing this line.
				paramSavGoalPlan[41]				= new SqlParameter("@ModeLS", SqlDbType.Int);
				paramSavGoalPlan[41].Value			= quotationRow["ModeLSID"];

				// Likewise, the row's ModelSIPID feeds @ModeSIP. The same column is read the same
				// way in SaveUltraTarangPlanMast.
				paramSavGoalPlan[42]				= new SqlParameter("@ModeSIP", SqlDbType.Int);
				paramSavGoalPlan[42].Value			= quotationRow["ModelSIPID"];

				paramSavGoalPlan[43]				= new SqlParameter("@SIPRequired", SqlDbType.Float);
				paramSavGoalPlan[43].Value			= quotationRow["SIPRequired"];

				paramSavGoalPlan[44]				= new SqlParameter("@TotalProvision", SqlDbType.Float);
				paramSavGoalPlan[44].Value			= quotationRow["TotalProvision"];

				paramSavGoalPlan[45]				= new SqlParameter("@InvePrefType", SqlDbType.Int);
				paramSavGoalPlan[45].Value			= quotationRow["InvePrefType"];

				paramSavGoalPlan[46]				= new SqlParameter("@IsWhatIftrue", SqlDbType.Bit);
				paramSavGoalPlan[46].Value			= quotationRow["IsWhatIftrue"];
				
				// Every column named above must exist in quotationRow's table, or the DataRow
				// indexer throws ArgumentException before anything is sent to the database.
				dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, commandText, paramSavGoalPlan);

				// Reads the id back from the output parameter. If the procedure leaves it DBNull,
				// Convert.ToInt32 throws InvalidCastException and SaveMasterDetail rolls back.
				planID								= System.Convert.ToInt32(paramSavGoalPlan[0].Value);

				return planID;

			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				// Clearing the local array only drops this reference; the parameters were already
				// used by the completed call.
				paramSavGoalPlan					= null;
			}

		}

		/// <summary>
		/// Loads an UltraTarang plan and its investment planning rows. It names the three tables so
		/// that SaveUltraTarangPlanMast can find InvePlanning by name.
		/// </summary>
		internal DataSet GetUltraDetailData(object planID)
		{
			DataSet dsPlanDetails = null;

			try
			{
				dsPlanDetails =  dataLibrary.ExecuteDataset(CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spUltraTarangPlanDetails " + ToSqlLiteral(planID));

				// The procedure must return at least three result sets in this order. InvePlanning
				// is the only name a save method here looks up.
				dsPlanDetails.Tables[0].TableName = "UltratTarangPlan";
				dsPlanDetails.Tables[1].TableName = "InvePlanning";
				dsPlanDetails.Tables[2].TableName = "InvePlanningMC";

			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				if(dataLibrary != null)
				{
					dataLibrary.Dispose();		
					dataLibrary = null;
				}

			}

			return dsPlanDetails;
		}


		/// <summary>
		/// Clears the stored planning rows of an UltraTarang plan inside the caller's transaction,
		/// before they are inserted again.
		/// </summary>
		private void DeleteUltraTarangRecordIfExist(int planID, IDbTransaction trans)
		{
			string commandText					= "";

			try
			{
				// Like DeleteRecordIfExist, this is a bare procedure call with the int id added
				// unquoted. For example, plan 8 gives <db>.<owner>.spUltraTarangUpdateDelete 8.
				commandText						= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spUltraTarangUpdateDelete " + planID;

				dataLibrary.ExecuteNonQuery(
					trans,
					CommandType.Text,
					commandText);

			} 
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
			}
		}

		/// <summary>
		/// Saves each detail table of a goal plan under the given planID, all within the caller's
		/// transaction.
		/// </summary>
		private void SaveExistingInvestment(int planID, System.Data.DataSet quotationDetailData, IDbTransaction trans)
		{

			DataTable dtInvestmentsInMF					= null;
			DataTable dtInvestmentsInLife				= null;
			DataTable dtInvestmentToFixInvestments		= null;
			DataTable dtInvestmentToGoal				= null;
			DataTable dtInvestmentToStock				= null;
			DataTable dtInvestmentToOther				= null;
			DataTable dtInvestmentPlanning				= null;
			DataTable dtGoalInveRecoFutuData			= null;
			DataTable dtInvestmentToCustomizedGoal		= null;

			try
			{
				// Tables[name] returns null when no table has that name. The matching save method
				// then throws NullReferenceException on .Rows or .Rows[0], which rolls back the
				// whole plan.
				dtInvestmentsInMF						= quotationDetailData.Tables["ExistInvInMF"];
				dtInvestmentsInLife						= quotationDetailData.Tables["ExistInvInLifeInsurance"];
				dtInvestmentToFixInvestments			= quotationDetailData.Tables["ExistInvInFixInv"];
				dtInvestmentToGoal						= quotationDetailData.Tables["ExistInvInGoal"];
				dtInvestmentToStock						= quotationDetailData.Tables["ExistInvInStock"];
				dtInvestmentToOther						= quotationDetailData.Tables["ExistInvInOther"];
				dtInvestmentPlanning					= quotationDetailData.Tables["InvePlanning"];
				dtGoalInveRecoFutuData					= quotationDetailData.Tables["InvRecoFutu"];
				dtInvestmentToCustomizedGoal			= quotationDetailData.Tables["CustomizedGoalDetails"];


				// Each save runs in turn on the same transaction. The first failure skips the rest
				// and the exception reaches SaveMasterDetail's rollback.
				SaveInvestmentInMF(dtInvestmentsInMF, planID, trans);
				SaveInvestmentInLife(dtInvestmentsInLife, planID, trans);
				SaveInvestmentInFixInve(dtInvestmentToFixInvestments, planID, trans);
				SaveInvestmentInGold(dtInvestmentToGoal, planID, trans);
				SaveInvestmentInStock(dtInvestmentToStock, planID, trans);
				SaveInvestmentInOther(dtInvestmentToOther, planID, trans);
				SaveInvestmentPlanning(dtInvestmentPlanning, planID, trans);
				SaveGoalInveRecoFutu(dtGoalInveRecoFutuData, planID, trans);
				SaveGoalCustomized(dtInvestmentToCustomizedGoal, planID, trans);
			
			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
			}


		}


		/// <summary>
		/// Inserts one spCustomizedGoal call per row of customized goal details, tying each row to
		/// planID.
		/// </summary>
		private void SaveGoalCustomized(DataTable dtCustGoalDetails, int planID, IDbTransaction trans)
		{
			string commandText								= "";
			IDbDataParameter[] paramSIS						= null;

			try
			{
				commandText									= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCustomizedGoal";

				// The 16 parameter objects are built once and their values are overwritten for
				// each row, so every index must be set again inside the loop.
				paramSIS									= new IDbDataParameter[16];

				paramSIS[0]									= new SqlParameter("@PlanID", SqlDbType.Int);

				paramSIS[1]									= new SqlParameter("@YrsFromNow", SqlDbType.Int);

				paramSIS[2]									= new SqlParameter("@CalenYr", SqlDbType.Int);

				paramSIS[3]									= new SqlParameter("@AmouNeed", SqlDbType.Float);

				paramSIS[4]									= new SqlParameter("@InflRate", SqlDbType.Float);

				paramSIS[5]									= new SqlParameter("@FutuValu", SqlDbType.Float);

				paramSIS[6]									= new SqlParameter("@Purpose", SqlDbType.VarChar);

				paramSIS[7]									= new SqlParameter("@SipReq", SqlDbType.Float);

				paramSIS[8]									= new SqlParameter("@TotalProvision",SqlDbType.Float);

                paramSIS[9]                                 = new SqlParameter("@AmtacheivedbyLumpsum", SqlDbType.Float);

                paramSIS[10]                                = new SqlParameter("@AmtacheivedbyAUM", SqlDbType.Float);

				paramSIS[11]								= new SqlParameter("@LSEquity", SqlDbType.Float);

				paramSIS[12]								= new SqlParameter("@LSDebt", SqlDbType.Float);

				paramSIS[13]								= new SqlParameter("@SIPEquity", SqlDbType.Float);

				paramSIS[14]								= new SqlParameter("@SIPDebt", SqlDbType.Float);

				paramSIS[15]								= new SqlParameter("@IsGoalProtected", SqlDbType.Bit);

				// An empty table sends nothing. Each row needs every column read below, or the
				// DataRow indexer throws ArgumentException.
				foreach(DataRow drSIS in dtCustGoalDetails.Rows)
				{

					// planID comes from the argument, not from the row, so rows read under an old
					// or missing id are saved under the current plan.
					paramSIS[0].Value						= planID;

					paramSIS[1].Value						= drSIS["YrsFromNow"];
						
					paramSIS[2].Value						= drSIS["CalenYr"];

					paramSIS[3].Value						= drSIS["AmouNeed"];
						
					paramSIS[4].Value						= drSIS["InflRate"];
								
					paramSIS[5].Value						= drSIS["FutuValu"];
					
					paramSIS[6].Value						= drSIS["Purpose"];
					
					paramSIS[7].Value						= drSIS["SipReq"];
				
					paramSIS[8].Value						= drSIS["TotalProvision"];

                    paramSIS[9].Value = drSIS["AmtacheivedbyLumpsum"];

                    paramSIS[10].Value = drSIS["AmtacheivedbyAUM"];

					paramSIS[11].Value						= drSIS["LSEquity"];
						
					paramSIS[12].Value						= drSIS["LSDebt"];

					paramSIS[13].Value						= drSIS["SIPEquity"];
						
					paramSIS[14].Value						= drSIS["SIPDebt"];

					paramSIS[15].Value						= drSIS["IsGoalProtected"];


					// Each call runs on the caller's transaction, so earlier rows stay uncommitted
					// until the whole save commits.
					dataLibrary.ExecuteNonQuery(
						trans,
						CommandType.StoredProcedure,
						commandText,
						paramSIS);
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
			catch
			{
				throw;
			}
			finally
			{
				paramSIS					= null;
			}
		}


		/// <summary>
		/// Saves the future investment recommendation rows of a plan, one spGoalInveRecoFutuSave
		/// call per row.
		/// </summary>
		private void SaveGoalInveRecoFutu(DataTable goalInveRecoFutuData, int planID, IDbTransaction trans)
		{
			string commandText								= "";
			IDbDataParameter[] paramSIS						= null;

			try
			{
				commandText									= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalInveRecoFutuSave";

				paramSIS					= new IDbDataParameter[6];

				paramSIS[0]					= new SqlParameter("@GoalFutuID", SqlDbType.Int);

				paramSIS[1]					= new SqlParameter("@PlanID", SqlDbType.Int);

				// @Desc and @Remark have a size of 255, so SqlClient sends at most 255 characters
				// of each value.
				paramSIS[2]					= new SqlParameter("@Desc", SqlDbType.VarChar, 255);

				paramSIS[3]					= new SqlParameter("@InveEqui", SqlDbType.Float);

				paramSIS[4]					= new SqlParameter("@InveDebt", SqlDbType.Float);

				paramSIS[5]					= new SqlParameter("@Remark", SqlDbType.VarChar, 255);

				foreach(DataRow drSIS in goalInveRecoFutuData.Rows)
				{
					// The row's own GoalFutuID is passed unchanged, so the procedure receives
					// whatever id the row holds, DBNull included.
					paramSIS[0].Value			= drSIS["GoalFutuID"];

					paramSIS[1].Value			= planID;

					paramSIS[2].Value			= drSIS["Desc"];
						
					paramSIS[3].Value			= drSIS["InveEqui"];

					paramSIS[4].Value			= drSIS["InveDebt"];

					paramSIS[5].Value			= drSIS["Remark"];

					dataLibrary.ExecuteNonQuery(
						trans,
						CommandType.StoredProcedure,
						commandText,
						paramSIS);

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
			catch
			{
				throw;
			}
			finally
			{
				paramSIS					= null;
			}
		}

		
		
		/// <summary>
		/// Saves the mutual fund holdings of a plan, one spGoalInveInMFSave call per row, on the
		/// caller's transaction.
		/// </summary>
		private void SaveInvestmentInMF(DataTable dtInveMF, int planID, IDbTransaction trans)
		{
			string commandText								= "";
			IDbDataParameter[] paramSIS						= null;

			try
			{
				commandText									= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalInveInMFSave";

				paramSIS									= new IDbDataParameter[13];

				paramSIS[0]									= new SqlParameter("@ExisInveID", SqlDbType.Int);

				paramSIS[1]									= new SqlParameter("@PlanID", SqlDbType.Int);

				paramSIS[2]									= new SqlParameter("@InveType", SqlDbType.VarChar);

				paramSIS[3]									= new SqlParameter("@InveDesc", SqlDbType.VarChar);

				paramSIS[4]									= new SqlParameter("@FundID", SqlDbType.Int);

				paramSIS[5]									= new SqlParameter("@PresAUM", SqlDbType.Float);

				paramSIS[6]									= new SqlParameter("@FundSIP", SqlDbType.Float);

				paramSIS[7]									= new SqlParameter("@MFAUMAdvi", SqlDbType.VarChar);

				paramSIS[8]									= new SqlParameter("@MFRedeemAUM", SqlDbType.Float);

				paramSIS[9]									= new SqlParameter("@MFSIPAdvi", SqlDbType.VarChar);

				paramSIS[10]								= new SqlParameter("@MFReduSIP", SqlDbType.Float);

				paramSIS[11]								= new SqlParameter("@foliid", SqlDbType.Int);
				
				paramSIS[12]								= new SqlParameter("@SIPID", SqlDbType.Int);

				foreach(DataRow drSIS in dtInveMF.Rows)
				{
			
					paramSIS[0].Value						= drSIS["ExisInveID"];

					paramSIS[1].Value						= planID;

					paramSIS[2].Value						= drSIS["InveType"];

					// This is C# null rather than DBNull.Value. SqlClient treats a parameter whose
					// Value is null as not supplied, so no value from the row is sent for
					// @InveDesc.
					paramSIS[3].Value						= null;
						
					paramSIS[4].Value						= drSIS["FundID"];

					paramSIS[5].Value						= drSIS["PresAUM"];
						
					paramSIS[6].Value						= drSIS["FundSIP"];
						
					paramSIS[7].Value						= drSIS["MFAUMAdvi"];

					paramSIS[8].Value						= drSIS["MFRedeemAUM"];

					paramSIS[9].Value						= drSIS["MFSIPAdvi"];
						
					paramSIS[10].Value						= drSIS["MFReduSIP"];
						
					// The column and the parameter are both spelled foliid, so a row must have a
					// column with that name.
					paramSIS[11].Value						= drSIS["foliid"];
					
					paramSIS[12].Value						= drSIS["SIPID"];

					dataLibrary.ExecuteNonQuery(
						trans,
						CommandType.StoredProcedure,
						commandText,
						paramSIS);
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
			catch
			{
				throw;
			}
			finally
			{
				paramSIS					= null;
			}
		}

		/// <summary>
		/// Saves the life insurance holdings of a plan, one spGoalInveInLifeSave call per row.
		/// </summary>
		private void SaveInvestmentInLife(DataTable dtInveLife, int planID, IDbTransaction trans)
		{
			string commandText								= "";
			IDbDataParameter[] paramSIS						= null;

			try
			{
				commandText									= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalInveInLifeSave";

				paramSIS									= new IDbDataParameter[11];

				paramSIS[0]									= new SqlParameter("@ExisInveID", SqlDbType.Int);

				paramSIS[1]									= new SqlParameter("@PlanID", SqlDbType.Int);

				paramSIS[2]									= new SqlParameter("@InveType", SqlDbType.VarChar);
					
				paramSIS[3]									= new SqlParameter("@InveDesc", SqlDbType.VarChar);

				paramSIS[4]									= new SqlParameter("@EstiRetuAmou", SqlDbType.Float);

				paramSIS[5]									= new SqlParameter("@ProdID", SqlDbType.Int);

				paramSIS[6]									= new SqlParameter("@Term", SqlDbType.Int);

				paramSIS[7]									= new SqlParameter("@StarDate", SqlDbType.DateTime);

				paramSIS[8]									= new SqlParameter("@MatuDate", SqlDbType.DateTime);

				paramSIS[9]									= new SqlParameter("@InsuID", SqlDbType.Int);

				paramSIS[10]								= new SqlParameter("@PoliKey", SqlDbType.Int);

				foreach(DataRow drSIS in dtInveLife.Rows)
				{

					paramSIS[0].Value						= drSIS["ExisInveID"];

					paramSIS[1].Value						= planID;

					paramSIS[2].Value						= drSIS["InveType"];

					// The row's ProdName column feeds @InveDesc; this table has no InveDesc column
					// read here.
					paramSIS[3].Value						= drSIS["ProdName"];
						
					paramSIS[4].Value						= drSIS["EstiRetuAmou"];

					paramSIS[5].Value						= drSIS["ProdID"];
						
					paramSIS[6].Value						= drSIS["Term"];
						
					paramSIS[7].Value						= drSIS["StarDate"];

					paramSIS[8].Value						= drSIS["MatuDate"];

					paramSIS[9].Value						= drSIS["InsuID"];
						
					paramSIS[10].Value						= drSIS["PoliKey"];

					dataLibrary.ExecuteNonQuery(
						trans,
						CommandType.StoredProcedure,
						commandText,
						paramSIS);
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
			catch
			{
				throw;
			}
			finally
			{
				paramSIS					= null;
			}
		}



		/// <summary>
		/// Saves the plan's gold holding as a single call. It is built from two rows instead of one
		/// call per row.
		/// </summary>
		private void SaveInvestmentInGold(DataTable dtInveGold, int planID, IDbTransaction trans)
		{
			string commandText								= "";
			IDbDataParameter[] paramSIS						= null;

			try
			{
				commandText									= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalInveGoldSave";

				paramSIS									= new IDbDataParameter[9];

				paramSIS[0]									= new SqlParameter("@ExisInveID", SqlDbType.Int);

				paramSIS[1]									= new SqlParameter("@PlanID", SqlDbType.Int);

				paramSIS[2]									= new SqlParameter("@InveType", SqlDbType.VarChar);

				paramSIS[3]									= new SqlParameter("@InveInGold24Ct", SqlDbType.Float);
					
				paramSIS[4]									= new SqlParameter("@InveInGold22Ct", SqlDbType.Float);

				paramSIS[5]									= new SqlParameter("@InveInGold18Ct", SqlDbType.Float);
						
				paramSIS[6]									= new SqlParameter("@EstiPresValuInGold24Ct", SqlDbType.Float);

				paramSIS[7]									= new SqlParameter("@EstiPresValuInGold22Ct", SqlDbType.Float);
						
				paramSIS[8]									= new SqlParameter("@EstiPresValuInGold18Ct", SqlDbType.Float);
						
				// The table must have at least two rows: row 0 gives the id, the type and the
				// quantities, and row 1 gives the estimated present values. With fewer rows, the
				// Rows indexer throws and the plan rolls back.
				paramSIS[0].Value							= dtInveGold.Rows[0]["ExisInveID"];

				paramSIS[1].Value							= planID;
					
				paramSIS[2].Value							= dtInveGold.Rows[0]["InveType"];

				// DBNull is sent as 0, so an empty carat column still saves. For example, if row 0
				// has Gold24Ct 10 and Gold22Ct DBNull, @InveInGold24Ct is 10 and @InveInGold22Ct
				// is 0.
				paramSIS[3].Value							= (dtInveGold.Rows[0]["Gold24Ct"] == System.DBNull.Value) ? 0 : dtInveGold.Rows[0]["Gold24Ct"];
						
				paramSIS[4].Value							= (dtInveGold.Rows[0]["Gold22Ct"] == System.DBNull.Value) ? 0 : dtInveGold.Rows[0]["Gold22Ct"];

				paramSIS[5].Value							= (dtInveGold.Rows[0]["Gold18Ct"] == System.DBNull.Value) ? 0 : dtInveGold.Rows[0]["Gold18Ct"];
						
				// Row 1 holds estimated present values in the same three carat columns, mapped to
				// the EstiPresValu parameters.
				paramSIS[6].Value							= (dtInveGold.Rows[1]["Gold24Ct"] == System.DBNull.Value) ? 0 : dtInveGold.Rows[1]["Gold24Ct"];

				paramSIS[7].Value							= (dtInveGold.Rows[1]["Gold22Ct"] == System.DBNull.Value) ? 0 : dtInveGold.Rows[1]["Gold22Ct"];
						
				paramSIS[8].Value							= (dtInveGold.Rows[1]["Gold18Ct"] == System.DBNull.Value) ? 0 : dtInveGold.Rows[1]["Gold18Ct"];

				// One call per plan. Rows after the second are not read.
				dataLibrary.ExecuteNonQuery(
					trans,
					CommandType.StoredProcedure,
					commandText,
					paramSIS);

			} 
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				paramSIS					= null;
			}
		}

		/// <summary>
		/// Saves the stock holdings of a plan, one spGoalInveStockSave call per row.
		/// </summary>
		private void SaveInvestmentInStock(DataTable dtInveStock, int planID, IDbTransaction trans)
		{
			string commandText								= "";
			IDbDataParameter[] paramSIS						= null;

			try
			{
				commandText									= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalInveStockSave";

				paramSIS									= new IDbDataParameter[10];

				paramSIS[0]									= new SqlParameter("@ExisInveID", SqlDbType.Int);

				paramSIS[1]									= new SqlParameter("@PlanID", SqlDbType.Int);

				paramSIS[2]									= new SqlParameter("@InveType", SqlDbType.VarChar);
					
				paramSIS[3]									= new SqlParameter("@InveDesc", SqlDbType.VarChar);

				paramSIS[4]									= new SqlParameter("@InveAmou", SqlDbType.Float);

				paramSIS[5]									= new SqlParameter("@EstiGrowRate", SqlDbType.Float);

				paramSIS[6]									= new SqlParameter("@NoOfShares", SqlDbType.Float);

				paramSIS[7]									= new SqlParameter("@StockAdvi", SqlDbType.VarChar);
					
				paramSIS[8]									= new SqlParameter("@stockSell", SqlDbType.Float);

                paramSIS[9] = new SqlParameter("@TRANID", SqlDbType.Int);

				foreach(DataRow drSIS in dtInveStock.Rows)
				{
					
					paramSIS[0].Value						= drSIS["ExisInveID"];

					paramSIS[1].Value						= planID;

					paramSIS[2].Value						= drSIS["InveType"];

					paramSIS[3].Value						= drSIS["InveDesc"];
						
					paramSIS[4].Value						= drSIS["InveAmou"];

					paramSIS[5].Value						= drSIS["EstiGrowRate"];
						
					paramSIS[6].Value						= drSIS["NoOfShares"];
						
					paramSIS[7].Value						= drSIS["StockAdvi"];

					paramSIS[8].Value						= drSIS["stockSell"];

                    // Each row must carry a TRANID column, which is passed on as @TRANID.
                    paramSIS[9].Value = drSIS["TRANID"];

					
					dataLibrary.ExecuteNonQuery(
						trans,
						CommandType.StoredProcedure,
						commandText,
						paramSIS);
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
			catch
			{
				throw;
			}
			finally
			{
				paramSIS					= null;
			}
		}






		/// <summary>
		/// Saves the fixed investment holdings of a plan, one spGoalInveFixSave call per row.
		/// </summary>
		private void SaveInvestmentInFixInve(DataTable dtInveFix, int planID, IDbTransaction trans)
		{
			string commandText								= "";
			IDbDataParameter[] paramSIS						= null;

			try
			{
				commandText									= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalInveFixSave";

				paramSIS									= new IDbDataParameter[12];

				paramSIS[0]									= new SqlParameter("@ExisInveID", SqlDbType.Int);

				paramSIS[1]									= new SqlParameter("@PlanID", SqlDbType.Int);

				paramSIS[2]									= new SqlParameter("@InveType", SqlDbType.VarChar);
					
				paramSIS[3]									= new SqlParameter("@InveDesc", SqlDbType.VarChar);

				paramSIS[4]									= new SqlParameter("@EstiRetuAmou", SqlDbType.Float);

				paramSIS[5]									= new SqlParameter("@Term", SqlDbType.Int);

				paramSIS[6]									= new SqlParameter("@StarDate", SqlDbType.DateTime);

				paramSIS[7]									= new SqlParameter("@MatuDate", SqlDbType.DateTime);

				paramSIS[8]									= new SqlParameter("@InteRate", SqlDbType.Float);

				paramSIS[9]									= new SqlParameter("@Compounding", SqlDbType.VarChar);
					
				paramSIS[10]								= new SqlParameter("@InveAmou", SqlDbType.Float);

				paramSIS[11]								= new SqlParameter("@ExistMapInveID", SqlDbType.Int);

				foreach(DataRow drSIS in dtInveFix.Rows)
				{
					paramSIS[0].Value						= drSIS["ExisInveID"];

					paramSIS[1].Value						= planID;

					paramSIS[2].Value						= drSIS["InveType"];

					paramSIS[3].Value						= drSIS["InveDesc"];

					paramSIS[4].Value						= drSIS["EstiRetuAmou"];

					paramSIS[5].Value						= drSIS["Term"];

					paramSIS[6].Value						= drSIS["StarDate"];

					paramSIS[7].Value						= drSIS["MatuDate"];

					paramSIS[8].Value						= drSIS["InteRate"];

					paramSIS[9].Value						= drSIS["Compounding"];
					
					paramSIS[10].Value						= drSIS["InveAmou"];

					// ExistMapInveID is read from the row as it stands; DBNull goes through
					// unchanged.
					paramSIS[11].Value						= drSIS["ExistMapInveID"];

					dataLibrary.ExecuteNonQuery(
						trans,
						CommandType.StoredProcedure,
						commandText,
						paramSIS);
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
			catch
			{
				throw;
			}
			finally
			{
				paramSIS					= null;
			}
		}



		/// <summary>
		/// Saves the plan's other holdings, one spGoalInveOtherSave call per row.
		/// </summary>
		private void SaveInvestmentInOther(DataTable dtInveOther, int planID, IDbTransaction trans)
		{
			string commandText								= "";
			IDbDataParameter[] paramSIS						= null;

			try
			{
				commandText									= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalInveOtherSave";

				paramSIS									= new IDbDataParameter[7];

				paramSIS[0]									= new SqlParameter("@ExisInveID", SqlDbType.Int);

				paramSIS[1]									= new SqlParameter("@PlanID", SqlDbType.Int);

				paramSIS[2]									= new SqlParameter("@InveType", SqlDbType.VarChar);
					
				paramSIS[3]									= new SqlParameter("@InveDesc", SqlDbType.VarChar);

				paramSIS[4]									= new SqlParameter("@EstiRetuAmou", SqlDbType.Float);

				paramSIS[5]									= new SqlParameter("@InveAmou", SqlDbType.Float);

				paramSIS[6]									= new SqlParameter("@EstiGrowRate", SqlDbType.Float);
					
				foreach(DataRow drSIS in dtInveOther.Rows)
				{
					paramSIS[0].Value						= drSIS["ExisInveID"];

					paramSIS[1].Value						= planID;

					paramSIS[2].Value						= drSIS["InveType"];

					paramSIS[3].Value						= drSIS["InveDesc"];

					paramSIS[4].Value						= drSIS["EstiRetuAmou"];
						
					paramSIS[5].Value						= drSIS["InveAmou"];

					paramSIS[6].Value						= drSIS["EstiGrowRate"];

					dataLibrary.ExecuteNonQuery(
						trans,
						CommandType.StoredProcedure,
						commandText,
						paramSIS);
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
			catch
			{
				throw;
			}
			finally
			{
				paramSIS					= null;
			}
		}


		/// <summary>
		/// Saves investment planning rows for either kind of plan. SaveExistingInvestment and
		/// SaveUltraTarangPlanMast both call it with their InvePlanning table.
		/// </summary>
		private void SaveInvestmentPlanning(DataTable dtInvestmentPlanning, int planID, IDbTransaction trans)
		{
			string commandText								= "";
			IDbDataParameter[] paramSIS						= null;

			try
			{
				commandText									= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalInvePlanningSave";

				paramSIS									= new IDbDataParameter[8];

				paramSIS[0]									= new SqlParameter("@InvePlanID", SqlDbType.Int);

				paramSIS[1]									= new SqlParameter("@PlanID", SqlDbType.Int);

				paramSIS[2]									= new SqlParameter("@FundID", SqlDbType.Int);
					
				paramSIS[3]									= new SqlParameter("@InveEqui", SqlDbType.Float);

				paramSIS[4]									= new SqlParameter("@InveDebt", SqlDbType.Float);

				paramSIS[5]									= new SqlParameter("@Type", SqlDbType.VarChar);

				paramSIS[6]									= new SqlParameter("@Remark", SqlDbType.VarChar);

                paramSIS[7] = new SqlParameter("@isUltrataranplan", SqlDbType.Bit);
					

				// An empty table sends nothing. Each row must include an isUltrataranplan column
				// along with the others read below.
				foreach(DataRow drSIS in dtInvestmentPlanning.Rows)
				{

					paramSIS[0].Value						= drSIS["InvePlanID"];

					paramSIS[1].Value						= planID;

					paramSIS[2].Value						= drSIS["FundID"];

					paramSIS[3].Value						= drSIS["InveEqui"];

					paramSIS[4].Value						= drSIS["InveDebt"];

					paramSIS[5].Value						= drSIS["Type"];

					paramSIS[6].Value						= drSIS["Remark"];

                    // Set on every row, DBNull included, so a row never keeps the previous row's
                    // flag from the reused parameter.
                    paramSIS[7].Value = drSIS["isUltrataranplan"];


					dataLibrary.ExecuteNonQuery(
						trans,
						CommandType.StoredProcedure,
						commandText,
						paramSIS);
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
			catch
			{
				throw;
			}
			finally
			{
				paramSIS					= null;
			}
		}

		/// <summary>
		/// Saves an UltraTarang master row and its planning rows in one transaction, and returns
		/// the stored plan id.
		/// </summary>
		internal int SaveUltraTarangPlanMast(System.Data.DataRow quotationRow, System.Data.DataSet quotationDetailData)
		{
			IDbTransaction trans			= null;
			IDbDataParameter[] paramSavGoalPlan			= null;
			IDbConnection conn		= null;
			string commandText							= "";	
			int planID					= 0;

			try
			{
				commandText								= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spUltraTarangPlanMastSave";
					

				// As in SaveMasterDetail, the connection must already be open for
				// BeginTransaction, and every command below runs on this transaction.
				conn				= dataLibrary.GetConnection();
				trans				= conn.BeginTransaction();

				//get it before calling. This is required only if a new quotation 
				//is added and chained with detail records. After this the id is 
				//retrieved from the parameter.

				paramSavGoalPlan						= new IDbDataParameter[40];

				// The id comes from the TarangPlanID column; DBNull marks a plan that is not saved
				// yet.
				if(quotationRow["TarangPlanID"] == System.DBNull.Value)
				{
					planID						= 0;
				} 
				else
				{
					planID						= System.Convert.ToInt32(quotationRow["TarangPlanID"]);
				}

				///add master planning input!

				paramSavGoalPlan[0]						= new SqlParameter("@PlanID", SqlDbType.Int);
				// The procedure reads TarangPlanID through this InputOutput parameter and writes
				// the stored id back into it.
				paramSavGoalPlan[0].Direction			= ParameterDirection.InputOutput;
				paramSavGoalPlan[0].Value				= quotationRow["TarangPlanID"];

				paramSavGoalPlan[1]						= new SqlParameter("@PlanRefeNumb", SqlDbType.VarChar);
				paramSavGoalPlan[1].Value				= quotationRow["PlanRefeNumb"];

				paramSavGoalPlan[2]						= new SqlParameter("@CustName", SqlDbType.VarChar);
				paramSavGoalPlan[2].Value				= quotationRow["CustName"];

				paramSavGoalPlan[3]						= new SqlParameter("@MembID", SqlDbType.Int);
				paramSavGoalPlan[3].Value				= quotationRow["MembID"];

				paramSavGoalPlan[4]						= new SqlParameter("@QuotationDate", SqlDbType.DateTime);
				paramSavGoalPlan[4].Value				= quotationRow["QuotationDate"];

				paramSavGoalPlan[5]						= new SqlParameter("@DOB", SqlDbType.DateTime);
				paramSavGoalPlan[5].Value				= quotationRow["DOB"];

				paramSavGoalPlan[6]						= new SqlParameter("@Age", SqlDbType.Int);
				paramSavGoalPlan[6].Value				= quotationRow["Age"];

				paramSavGoalPlan[7]						= new SqlParameter("@SumAssured", SqlDbType.BigInt);
				paramSavGoalPlan[7].Value				= quotationRow["SumAssured"];

				paramSavGoalPlan[8]						= new SqlParameter("@Term", SqlDbType.Int);
				paramSavGoalPlan[8].Value				= quotationRow["Term"];

				paramSavGoalPlan[9]						= new SqlParameter("@InveSaviTerm", SqlDbType.Int);
				paramSavGoalPlan[9].Value				= quotationRow["InveSaviTerm"];

				paramSavGoalPlan[10]					= new SqlParameter("@LumpSumAtEnd", SqlDbType.BigInt);
				paramSavGoalPlan[10].Value				= quotationRow["LumpSumAtEnd"];

				paramSavGoalPlan[11]					= new SqlParameter("@AnnuIncomeofSA", SqlDbType.BigInt);
				paramSavGoalPlan[11].Value				= quotationRow["AnnuIncomeofSA"];

				paramSavGoalPlan[12]					= new SqlParameter("@EquiAllo", SqlDbType.Float);
				paramSavGoalPlan[12].Value				= quotationRow["EquiAllo"];

				paramSavGoalPlan[13]					= new SqlParameter("@DebAllo", SqlDbType.Float);
				paramSavGoalPlan[13].Value				= quotationRow["DebAllo"];

				paramSavGoalPlan[14]					= new SqlParameter("@ExpeEquiRetu", SqlDbType.Float);
				paramSavGoalPlan[14].Value				= quotationRow["ExpeEquiRetu"];

				paramSavGoalPlan[15]					= new SqlParameter("@ExpeDebtRetu", SqlDbType.Float);
				paramSavGoalPlan[15].Value				= quotationRow["ExpeDebtRetu"];

				paramSavGoalPlan[16]					= new SqlParameter("@RetEquiAllo", SqlDbType.Float);
				paramSavGoalPlan[16].Value				= quotationRow["RetEquiAllo"];

				paramSavGoalPlan[17]					= new SqlParameter("@RetDebAllo", SqlDbType.Float);
				paramSavGoalPlan[17].Value				= quotationRow["RetDebAllo"];

				paramSavGoalPlan[18]					= new SqlParameter("@RetExpeEquiRetu", SqlDbType.Float);
				paramSavGoalPlan[18].Value				= quotationRow["RetExpeEquiRetu"];

				paramSavGoalPlan[19]					= new SqlParameter("@RetExpeDebtRetu", SqlDbType.Float);
				paramSavGoalPlan[19].Value				= quotationRow["RetExpeDebtRetu"];

				paramSavGoalPlan[20]					= new SqlParameter("@RiskID", SqlDbType.Int);
				// The parameter is @RiskID but the column is read as RiskId. Keep both names in
				// step with the source table.
				paramSavGoalPlan[20].Value				= quotationRow["RiskId"];

				paramSavGoalPlan[21]					= new SqlParameter("@Sec80LimAva", SqlDbType.Float);
				paramSavGoalPlan[21].Value				= quotationRow["Sec80LimAva"];

				paramSavGoalPlan[22]					= new SqlParameter("@ITSlab", SqlDbType.Float);
				paramSavGoalPlan[22].Value				= quotationRow["ITSlab"];

				paramSavGoalPlan[23]					= new SqlParameter("@1mthSIP", SqlDbType.Float);
				paramSavGoalPlan[23].Value				= quotationRow["1mthSIP"];

				paramSavGoalPlan[24]					= new SqlParameter("@2mthSIP", SqlDbType.Float);
				paramSavGoalPlan[24].Value				= quotationRow["2mthSIP"];

				paramSavGoalPlan[25]					= new SqlParameter("@3mthSIP", SqlDbType.Float);
				paramSavGoalPlan[25].Value				= quotationRow["3mthSIP"];

				paramSavGoalPlan[26]					= new SqlParameter("@IsmanCap", SqlDbType.Bit);
				paramSavGoalPlan[26].Value				= quotationRow["IsmanCap"];

				paramSavGoalPlan[27]					= new SqlParameter("@ModeSIP", SqlDbType.Int);
				// As in SaveGoalPlanMast, the row's ModelSIPID column feeds @ModeSIP.
				paramSavGoalPlan[27].Value				= quotationRow["ModelSIPID"];

				paramSavGoalPlan[28]					= new SqlParameter("@anulJApremincST", SqlDbType.Float);
				paramSavGoalPlan[28].Value				= quotationRow["anulJApremincST"];

				paramSavGoalPlan[29]					= new SqlParameter("@anulJApremincSTSecYr", SqlDbType.Float);
				paramSavGoalPlan[29].Value				= quotationRow["anulJApremincSTSecYr"];

				paramSavGoalPlan[30]					= new SqlParameter("@anulJApremforTI", SqlDbType.Float);
				paramSavGoalPlan[30].Value				= quotationRow["anulJApremforTI"];

				paramSavGoalPlan[31]					= new SqlParameter("@addSIPforJA", SqlDbType.Float);
				paramSavGoalPlan[31].Value				= quotationRow["addSIPforJA"];

				paramSavGoalPlan[32]					= new SqlParameter("@TermInsuSA", SqlDbType.Float);
				paramSavGoalPlan[32].Value				= quotationRow["TermInsuSA"];

				paramSavGoalPlan[33]					= new SqlParameter("@SAinmuloflacs", SqlDbType.Float);
				paramSavGoalPlan[33].Value				= quotationRow["SAinmuloflacs"];

				paramSavGoalPlan[34]					= new SqlParameter("@TermInsurer", SqlDbType.Int);
				paramSavGoalPlan[34].Value				= quotationRow["TermInsurer"];

				paramSavGoalPlan[35]					= new SqlParameter("@TermInsuProd", SqlDbType.Int);
				paramSavGoalPlan[35].Value				= quotationRow["TermInsuProd"];

				paramSavGoalPlan[36]					= new SqlParameter("@TermInsuProdName", SqlDbType.VarChar);
				paramSavGoalPlan[36].Value				= quotationRow["TermInsuProdName"];

				paramSavGoalPlan[37]					= new SqlParameter("@TotalReqattheend", SqlDbType.Float);
				paramSavGoalPlan[37].Value				= quotationRow["TotalReqattheend"];

				paramSavGoalPlan[38]					= new SqlParameter("@MaturityofJA", SqlDbType.Float);
				paramSavGoalPlan[38].Value				= quotationRow["MaturityofJA"];

				paramSavGoalPlan[39]					= new SqlParameter("@applprefix", SqlDbType.Int);
				paramSavGoalPlan[39].Value				= quotationRow["applprefix"];


				// The master row is saved first, inline, because the delete and the planning
				// inserts both need the id it returns.
				dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, commandText, paramSavGoalPlan);


				// A DBNull output value makes Convert.ToInt32 throw, which leads to the rollback
				// below.
				planID								= System.Convert.ToInt32(paramSavGoalPlan[0].Value);

				// Old planning rows are cleared only after the id is known, so a new plan has
				// nothing to delete and an existing plan is rewritten in full.
				DeleteUltraTarangRecordIfExist(planID, trans);

				// If quotationDetailData has no InvePlanning table, the indexer returns null and
				// SaveInvestmentPlanning throws, rolling back the master save too.
				SaveInvestmentPlanning(quotationDetailData.Tables["InvePlanning"], planID, trans);
																				
				// Commits the master row, the delete and all planning rows together.
				trans.Commit();

				return planID;
			}

				//for any reason if exception is thrown, Rollback the transaction and 
				//throw it to the caller.
			catch(SqlException)
			{
				// trans is null only if opening the connection or beginning the transaction
				// failed.
				if(trans != null)
				{
					trans.Rollback();											
				}
				throw;
			}
			catch(System.Data.OleDb.OleDbException)
			{
				if(trans != null)
				{
					trans.Rollback();											
				}
				throw;
			}
			catch
			{

				if(trans != null)
				{
					trans.Rollback();	
				}
				throw;
			}
			finally
			{
				// The library is released after the transaction has been committed or rolled back.
				if(dataLibrary != null)
				{
					dataLibrary.Dispose();		
					dataLibrary = null;
				}
			
			}
		}



		/// <summary>
		/// Saves current investment recommendations, one spGoalInveRecoNowSave call per row, with
		/// planID taken from the argument.
		/// </summary>
		private void SaveGoalInveRecoNow(int planID, DataTable goalInveRecoNowData, IDbTransaction trans)
		{
			string commandText						= "";
			IDbDataParameter[] paramSavePreCust		= null;

			try
			{
				commandText						= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalInveRecoNowSave";

				paramSavePreCust				= new IDbDataParameter[12];

				paramSavePreCust[0]				= new SqlParameter("@GoalRecoID", SqlDbType.Int);

				paramSavePreCust[1]				= new SqlParameter("@PlanID", SqlDbType.Int);

				// The sized VarChar parameters cap what is sent: 255 characters for @Desc and
				// @Remark, 100 for the two recommendation fields and 50 for @InveWhen.
				paramSavePreCust[2]				= new SqlParameter("@Desc", SqlDbType.VarChar,255);

				paramSavePreCust[3]				= new SqlParameter("@LSEqui", SqlDbType.Float);

				paramSavePreCust[4]				= new SqlParameter("@LSDebt", SqlDbType.Float);

				paramSavePreCust[5]				= new SqlParameter("@SIPEqui", SqlDbType.Float);

				paramSavePreCust[6]				= new SqlParameter("@SIPDebt", SqlDbType.Float);

				paramSavePreCust[7]				= new SqlParameter("@TermCove", SqlDbType.Float);
					
				paramSavePreCust[8]				= new SqlParameter("@EquiReco", SqlDbType.VarChar,100);
				
				paramSavePreCust[9]				= new SqlParameter("@DebtReco", SqlDbType.VarChar,100);
					
				paramSavePreCust[10]			= new SqlParameter("@Remark", SqlDbType.VarChar,255);

				paramSavePreCust[11]			= new SqlParameter("@InveWhen", SqlDbType.VarChar,50);
				
				foreach(DataRow drSIS in goalInveRecoNowData.Rows)
				{
			
					paramSavePreCust[0].Value		= drSIS["GoalRecoID"];

					paramSavePreCust[1].Value		= planID;

					paramSavePreCust[2].Value		= drSIS["Desc"];

					paramSavePreCust[3].Value		= drSIS["LSEqui"];

					paramSavePreCust[4].Value		= drSIS["LSDebt"];

					paramSavePreCust[5].Value		= drSIS["SIPEqui"];

					paramSavePreCust[6].Value		= drSIS["SIPDebt"];

					paramSavePreCust[7].Value		= drSIS["TermCove"];

					paramSavePreCust[8].Value		= drSIS["EquiReco"];

					paramSavePreCust[9].Value		= drSIS["DebtReco"];

					paramSavePreCust[10].Value		= drSIS["Remark"];

					paramSavePreCust[11].Value		= drSIS["InveWhen"];

					dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, commandText, paramSavePreCust);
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
			catch
			{
				throw;
			}
			finally
			{
				paramSavePreCust		= null;
			}
		}

		/// <summary>
		/// Saves customized goal-year needs, one spGoalPlanDetaCustSave call per row, on the
		/// caller's transaction.
		/// </summary>
		private void SaveGoalPlanDetaCust(int planID, DataTable goalPlanDetaCustData, IDbTransaction trans)
		{

			string commandText						= "";
			IDbDataParameter[] paramSavePreCust		= null;

			try
			{
				commandText						= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalPlanDetaCustSave";

				paramSavePreCust				= new IDbDataParameter[5];

				paramSavePreCust[0]				= new SqlParameter("@PlanDetaID", SqlDbType.Int);

				paramSavePreCust[1]				= new SqlParameter("@PlanID", SqlDbType.Int);
					
				paramSavePreCust[2]				= new SqlParameter("@GoalYear", SqlDbType.Int);
				
				paramSavePreCust[3]				= new SqlParameter("@AmouNeed", SqlDbType.Float);
					
				// @Purpose is limited to 75 characters when sent.
				paramSavePreCust[4]				= new SqlParameter("@Purpose", SqlDbType.VarChar,75);
				
				foreach(DataRow drSIS in goalPlanDetaCustData.Rows)
				{
			
					paramSavePreCust[0].Value		= drSIS["PlanDetaID"];

					paramSavePreCust[1].Value		= planID;

					paramSavePreCust[2].Value		= drSIS["GoalYear"];

					paramSavePreCust[3].Value		= drSIS["AmouNeed"];

					paramSavePreCust[4].Value		= drSIS["Purpose"];

					dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, commandText, paramSavePreCust);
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
			catch
			{
				throw;
			}
			finally
			{
				paramSavePreCust		= null;
			}
		}

		/// <summary>
		/// Saves the plan's fund mapping, one spGoalPlanFundMappSave call per row, linking each
		/// folio id to planID.
		/// </summary>
		private void SaveGoalPlanFundMapp(int planID, DataTable goalPlanFundMappData, IDbTransaction trans)
		{
			string commandText						= "";
			IDbDataParameter[] paramGoalPlanFundMapp		= null;

			try
			{
				commandText						= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalPlanFundMappSave";

				paramGoalPlanFundMapp				= new IDbDataParameter[3];

				paramGoalPlanFundMapp[0]				= new SqlParameter("@MappID", SqlDbType.Int);

				paramGoalPlanFundMapp[1]				= new SqlParameter("@PlanID", SqlDbType.Int);
					
				paramGoalPlanFundMapp[2]				= new SqlParameter("@FoliID", SqlDbType.Int);
				

				foreach(DataRow drSIS in goalPlanFundMappData.Rows)
				{
			
					paramGoalPlanFundMapp[0].Value		= drSIS["MappID"];

					paramGoalPlanFundMapp[1].Value		= planID;

					paramGoalPlanFundMapp[2].Value		= drSIS["FoliID"];

					dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, commandText, paramGoalPlanFundMapp);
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
			catch
			{
				throw;
			}
			finally
			{
				paramGoalPlanFundMapp		= null;
			}
		}

		/// <summary>
		/// Deletes a goal plan with one procedure call inside its own transaction.
		/// </summary>
		internal bool DeleteMasterDetail(object quotationID)
		{
			bool isDeleted				= false;
			IDbTransaction trans		= null;
			IDbConnection conn			= null;
			string commandText			= "";

			try
			{
				// The plan id is quoted by ToSqlLiteral. A null or DBNull id leaves the argument
				// out, so the procedure runs with no argument.
				commandText				= DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalPlanningDelete " + ToSqlLiteral(quotationID);

				// The connection must come back open for BeginTransaction to work.
				conn					= dataLibrary.GetConnection();
				trans					= conn.BeginTransaction();

				// Delete runs in its own transaction; the finally disposes it, which rolls it back
				// when the commit was not reached.
				dataLibrary.ExecuteNonQuery(
					trans,
					CommandType.Text, 
					commandText);
					
					trans.Commit();
					// Set only after a successful commit.
					isDeleted			= true;

			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				// Unlike the save and read methods, this finally block leaves dataLibrary as it
				// is.
				if(trans != null)
				{
					trans.Dispose();
				}
			}

			// Returns true, or throws; every failure path rethrows before this line is reached.
			return isDeleted;
		}


		/// <summary>
		/// Returns the fund detail table for one fund id. There is no finally block, so dataLibrary
		/// stays usable for another call on this instance.
		/// </summary>
		internal DataTable GetFundDetails(object fundID)
		{
			DataTable dtFundDetails = null;	
						
			try
			{
				dtFundDetails =  dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFundDetailsGet " + ToSqlLiteral(fundID));
				
				// The table is returned as the procedure produced it, with no renaming and no
				// empty-row substitute.
				return dtFundDetails;
									
			}
			catch(SqlException)
			{
				throw;
			}
			catch(System.Data.OleDb.OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
		}

		//checks for duplicate 
		internal bool IsDupQuotation(string quotNumb, int quotID)
		{
			// Asks the database how many plans match this quotation number and id.
			bool isDuplicate		= false;
			int searCount			= 0;

			try
			{
				// Both values are placed in the command text. For example, quotID 12 and quotNumb
				// GP'1 give ... spGoalPlanQuotNoDuplCheck 12,'GP''1'. A DBNull scalar result makes
				// Convert.ToInt32 throw.
				searCount				= System.Convert.ToInt32(dataLibrary.ExecuteScalar(CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalPlanQuotNoDuplCheck " + quotID + ",'" + (quotNumb == null ? null : quotNumb.Replace("'", "''")) + "'"));
				
				// Only a count of exactly 1 counts as a duplicate; 0 or 2 or more give false.
				if (searCount==1)
				{
					isDuplicate			= true;
				}
				
				return isDuplicate;
			}
			catch(SqlException)
			{
				throw;
			}
			catch(System.Data.OleDb.OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				// Releases the library whether the check succeeded or threw.
				if(dataLibrary != null)
				{
					dataLibrary.Dispose();		
					dataLibrary = null;
				}			
			}

		}

		/// <summary>
		/// Returns the fund details of a model folio. There is no finally block, so the library
		/// stays open for further calls.
		/// </summary>
		internal DataTable GetModelFolioFundDetails(object ModeID)
		{
			DataTable dtModelFundDetails = null;					

			try
			{
				dtModelFundDetails =  dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spModelFolioFundDetailsGet " + ToSqlLiteral(ModeID));
			
				return dtModelFundDetails;
									
			}
			catch(SqlException)
			{
				throw;
			}
			catch(System.Data.OleDb.OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}

		}

		/// <summary>
		/// Loads one risk profile row for the given id, or a detached empty row with the same
		/// columns when nothing matches.
		/// </summary>
		internal DataRow GetRiskProfiler(object qustnID)
		{
			DataTable dtRiskDetails = null;	
						
			try
			{
				dtRiskDetails =  dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRISKPROFILEGet " + ToSqlLiteral(qustnID));

				// NewRow gives callers a row they can index by column name even when the lookup
				// found nothing.
				if (dtRiskDetails.Rows.Count > 0)
					return dtRiskDetails.Rows[0];
				else 
					return dtRiskDetails.NewRow();
			}
			catch(SqlException)
			{
				throw;
			}
			catch(System.Data.OleDb.OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				if(dataLibrary != null)
				{
					dataLibrary.Dispose();		
					dataLibrary = null;
				}
			}
		}

		/// <summary>
		/// Updates a member's risk profile with one text command and returns the number of affected
		/// rows that the library reports.
		/// </summary>
		internal int SaveUserRiskProfileDetail(object MembId,int riskid)
		{
			IDbTransaction trans		= null;
			int affectedRows				= 0;

			try
			{
				// MembId goes through ToSqlLiteral, and riskid is wrapped in plain quotes. For
				// example, member 7 with risk 3 gives ... spUpdateUserRiskProfiler N'7','3'. The
				// command runs outside any transaction.
				affectedRows =  dataLibrary.ExecuteNonQuery(CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spUpdateUserRiskProfiler " + ToSqlLiteral(MembId) +",'" + riskid +"'");

				return affectedRows;
			}
				//for any reason if exception is thrown, Rollback the transaction and 
				//throw it to the caller.
			catch(SqlException)
			{
				if(trans != null)
				{
					trans.Rollback();											
				}
				throw;
			}
			catch(System.Data.OleDb.OleDbException)
			{
				if(trans != null)
				{
					trans.Rollback();											
				}
				throw;
			}
			catch
			{

				if(trans != null)
				{
					trans.Rollback();	
				}
				throw;
			}
			finally
			{
				if(dataLibrary != null)
				{
					dataLibrary.Dispose();		
					dataLibrary = null;
				}
			
			}
		}

		/// <summary>
		/// Loads a member's existing holdings so they can be brought into a goal plan.
		/// </summary>
		internal System.Data.DataSet GetExistLIData(object MembId)
		{
			System.Data.DataSet dsExist = null; 

			try
			{
				dsExist =  dataLibrary.ExecuteDataset(CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetExistingDataforGoal " + ToSqlLiteral(MembId));

				// Only the first five names that GetDetailData uses are given here. Passing this
				// dataset straight to SaveMasterDetail would find ExistInvInOther and the planning
				// tables missing.
				dsExist.Tables[0].TableName = "ExistInvInMF";
				dsExist.Tables[1].TableName = "ExistInvInLifeInsurance";
				dsExist.Tables[2].TableName = "ExistInvInFixInv";
				dsExist.Tables[3].TableName = "ExistInvInGoal";
				dsExist.Tables[4].TableName = "ExistInvInStock";

				return dsExist;

			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				if(dataLibrary != null)
				{
					dataLibrary.Dispose();		
					dataLibrary = null;
				}

			}

		}

        /// <summary>
        /// Returns model folio fund details filtered by type and by whether they are SIP funds.
        /// </summary>
        internal DataTable GetModelBSEFolioFundDetails(object ModeID, string Type, bool IsSIP)
        {
            DataTable dtModelFundDetails = null;

            try
            {
                // IsSIP is added unquoted through bool.ToString, as True or False. For example,
                // ModeID 5, Type LS and true give ... spModelBSEFolioFundDetailsGet
                // N'5',N'LS',True.
                dtModelFundDetails = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spModelBSEFolioFundDetailsGet " + ToSqlLiteral(ModeID) + "," + ToSqlLiteral(Type) + "," + IsSIP);

                // No finally block here, so dataLibrary is still set after this call.
                return dtModelFundDetails;

            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }

        }
	}
}
