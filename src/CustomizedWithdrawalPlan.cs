/*
 * Reads and writes customized withdrawal plans in SQL Server through a shared DataLib. Every
 * object name is built from DBSettings.AppDBName for the database in use and from
 * DBSettings.DBObjectOwner. The read methods run stored procedures and return tables, one master
 * row or a dataset, and IsDupQuotation checks a proposal number against the other plans.
 * SaveMasterDetail writes the master row, reads the plan id back from an in/out parameter and
 * passes it, with the same transaction, to SaveWithdrawalRules, which deletes and rewrites that
 * plan's rules before one commit. Every failure is rethrown to the caller, after a rollback in the
 * two transactional methods.
 */
using System;
using System.Data;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared;

using Bralerio.AppServices.Exception;


using Bralerio.Shared.VMGold;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Customized With Drawal Plan 
    /// </summary>
    internal class CustomizedWithdrawalPlan 
    {
        #region Private Members
        /// <summary>
        /// Data library used for database access.
        /// </summary>
        private DataLib dataLibrary = null;
        #endregion Private Members
        #region Constructor
        /// <summary>
        /// Every method goes through this library, and its DBInUse selects the database name placed
        /// in front of each object name.
        /// </summary>
        internal CustomizedWithdrawalPlan(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        ///  used to get Quotations for view 
        /// </summary> 
        internal DataTable GetData()
        {
            DataTable dtQuotations = null;
            try
            {
                // spGetCWPData runs here with no argument; GetScenarioDetail runs the same
                // procedure with a scenario id.
                dtQuotations = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetCWPData");

                return dtQuotations;
            } catch (SqlException) {
                throw;
            } catch (OleDbException) {
                throw;
            } catch {
                throw;
            } finally {
            }
        }

        /// <summary>
        ///  used to get the row of Master 
        /// </summary> 
        internal DataRow GetMasterRow(object primaryKey)
        {
            DataRow dr = null;
            DataTable dt = null;
            try
            {
                // Convert.ToInt32 turns a null key into 0, giving "spCWPMastGetRow 0", while a
                // non-numeric string throws FormatException before the query runs.
                dt = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCWPMastGetRow " + Convert.ToInt32(primaryKey));
                // When no row matches, NewRow gives a detached row with the table's columns and
                // default values, so callers get a blank row for a new plan instead of null. When
                // several rows come back, only the first is used.
                dr = (dt.Rows.Count >= 1) ? dt.Rows[0] : dt.NewRow();

                return dr;
            } catch (SqlException) {
                throw;
            } catch (OleDbException) {
                throw;
            } catch {
                throw;
            } finally
            {
            }
        }

        /// <summary>
        /// used to get scenario detail data.
        /// </summary>
        /// <param name="scenID"></param>
        /// <returns></returns>
        internal DataTable GetScenarioDetail(int scenID)
        {
            DataTable dtScenarioDetails = null;
            try
            {
                // The id is appended as text, so scenID 12 gives "... .spGetCWPData 12".
                dtScenarioDetails = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetCWPData " + scenID);

                return dtScenarioDetails;
            } catch (SqlException) {
                throw;
            } catch (OleDbException) {
                throw;
            } catch {
                throw;
            } finally {
            }
        }

        /// <summary>
        /// to check duplicate quotation number.
        /// </summary>
        /// <param name="quotNumb"></param>
        /// <param name="quotID"></param>
        /// <returns>true if duplicate</returns>
        internal bool IsDupQuotation(string quotNumb, int quotID)
        {
            string selectStatement = "";
            object cwpProposalNo = null;
            bool isDup = false;
            try
            {
                // Single quotes are doubled so that O'Neil becomes O''Neil inside the literal, and
                // a null number is searched as an empty string. CWPID <> quotID leaves out the
                // plan being edited, so a plan that keeps its own number is not reported; quotID 0
                // compares against every row whose CWPID is not 0.
                selectStatement = "SELECT CWPProposalNo FROM " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UMCWPMast " +
                "WHERE CWPProposalNo='" + (quotNumb ?? string.Empty).Replace("'", "''") + "' AND CWPID <> " + quotID + "";
                cwpProposalNo = dataLibrary.ExecuteScalar(CommandType.Text, selectStatement);

                // Any non-null result, including DBNull, counts as a duplicate.
                if (cwpProposalNo != null)
                {
                    isDup = true;
                } else {
                    isDup = false;
                }
            } catch {
                throw;
            } finally {
                // Clearing the statement in finally has no effect on the returned value.
                selectStatement = "";
            }

            return isDup;
        } 
        #endregion Public Methods

        #region DETAIL METHODS
        /// <summary>
        /// used to get Detail data
        /// </summary>
        /// <param name="cwpListID"></param>
        /// <returns>dataset with withdrawal rules or processed plan data</returns>
        internal DataSet GetDetailData(object quotationObj, int cwpListID)
        {
            DBParameters dbParams = null;
            DataSet dsCWPData = null;
            DataTable dtCWPRule = null;
            IDbDataParameter[] arrSqlParams = null;
            int cwpID = 0;
            string storedProcName = string.Empty;

            try
            {
                // A null argument throws NullReferenceException here. A boxed int selects the rule
                // path, and any other object is cast to DBParameters, which throws
                // InvalidCastException if it is not one. On that other path cwpID stays 0.
                if (quotationObj.GetType() == typeof(int))
                {
                    cwpID = Convert.ToInt32(quotationObj);
                } else {
                    // The six values are read by name from DBParameters; WhereClause is declared
                    // as varchar(100).
                    arrSqlParams = new IDbDataParameter[6];
                    dbParams = (DBParameters)quotationObj;
                    arrSqlParams[0] = new SqlParameter("@cwpProcessID", SqlDbType.BigInt);
                    arrSqlParams[0].Value = dbParams.Item("CWPProcessID").Value;
                    arrSqlParams[1] = new SqlParameter("@fromDate", SqlDbType.DateTime);
                    arrSqlParams[1].Value = dbParams.Item("FromDate").Value;
                    arrSqlParams[2] = new SqlParameter("@toDate", SqlDbType.DateTime);
                    arrSqlParams[2].Value = dbParams.Item("ToDate").Value;
                    arrSqlParams[3] = new SqlParameter("@pageSize", SqlDbType.Int);
                    arrSqlParams[3].Value = dbParams.Item("pageSize").Value;
                    arrSqlParams[4] = new SqlParameter("@currentPage", SqlDbType.Int);
                    arrSqlParams[4].Value = dbParams.Item("currentPage").Value;
                    arrSqlParams[5] = new SqlParameter("@WhereClause", SqlDbType.VarChar, 100);
                    arrSqlParams[5].Value = dbParams.Item("WhereClause").Value;
                }

                // cwpListID 0 loads the plan's rules. Any other value runs spGetCWPProcessData
                // with the array built above, so that path expects a DBParameters argument; with
                // an int argument the array is still null.
                if (cwpListID == 0)
                {
                    dsCWPData = new DataSet();

                    dtCWPRule = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "."
                        + DBSettings.DBObjectOwner + ".[spCWPDetaGet] " + cwpID);

                    // SaveMasterDetail looks this table up by the same name, so the two names must
                    // stay equal.
                    dtCWPRule.TableName = "WithDrawalRulesData";
                    dsCWPData.Tables.Add(dtCWPRule);
                } else {
                    storedProcName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".[spGetCWPProcessData]";
                    dsCWPData = dataLibrary.ExecuteDataset(System.Data.CommandType.StoredProcedure, storedProcName, arrSqlParams);
                }

                return dsCWPData;
            } catch (SqlException) {
                throw;
            } catch (OleDbException) {
                throw;
            } catch {
                throw;
            } finally {
            }
        }
        #endregion DETAIL METHODS

        #region DELETE
        /// <summary>
        /// used to delete data
        /// </summary>
        /// <param name="primarykey"></param>
        /// <returns>true if success else false</returns>
        internal bool DeleteMasterDetail(object primaryKey)
        {
            bool isDeleted = false;
            IDbTransaction trans = null;
            IDbConnection cnn = null;
            string storedProcName = string.Empty;
            IDbDataParameter[] arrSqlParams = null;
            try
            {

                // The command is sent as text naming the procedure followed by @primaryKey, so the
                // parameter is bound through that text.
                storedProcName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCWPDelete @primaryKey";
                arrSqlParams = new IDbDataParameter[1];
                // A null key is sent as DBNull.
                arrSqlParams[0] = new SqlParameter("@primaryKey", primaryKey ?? DBNull.Value);

                cnn = dataLibrary.GetConnection();
                trans = cnn.BeginTransaction();


                dataLibrary.ExecuteNonQuery(trans, System.Data.CommandType.Text, storedProcName, arrSqlParams);
                trans.Commit();
                // The flag is set only after the commit. Every failure throws, so this method
                // either returns true or raises an exception.
                isDeleted = true;
            } catch(SqlException)
            {
                // trans is still null if the failure came before BeginTransaction, so there is
                // nothing to roll back.
                if(trans != null)
                {
                    trans.Rollback();
                }
                throw;
            } catch(OleDbException)
            {
                if(trans != null)
                {
                    trans.Rollback();
                }
                throw;
            } catch {
                if (trans != null)
                {
                    trans.Rollback();
                }
                throw;
            }

            return isDeleted;
        }
        #endregion DELETE

        #region Save
        /// <summary>
        /// used to save Customized Withdrawal Plan data
        /// </summary>
        /// <param name="cwpRow"></param>
        /// <param name="cwpDetailData"></param>
        /// <returns>plan id</returns>
        internal int SaveMasterDetail(DataRow cwpRow, DataSet cwpDetailData)
        {
            IDbTransaction trans = null;
            IDbConnection cnn = null;
            int cwpID = 0;
            IDbDataParameter[] arrSqlParams = null;
            string storedProcName = string.Empty;
            DataTable cwpDetailTable = null;


            try
            {
                storedProcName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".[spCWPMastSave]";

                // A missing table gives null. The master row is then written first, Select fails
                // in SaveWithdrawalRules, and the catch below rolls the master write back.
                cwpDetailTable = cwpDetailData.Tables["WithDrawalRulesData"];



                arrSqlParams = new IDbDataParameter[17];

                if (cwpRow["CWPID"] == System.DBNull.Value)
                {
                    cwpID = 0;
                } else {
                    cwpID = Convert.ToInt32(cwpRow["CWPID"]);
                }

                // Lengths here limit the values sent, for example an 8-character proposal number
                // and a 2-character invest mode.
                arrSqlParams[0] = new SqlParameter("@cwpProposalNo", SqlDbType.VarChar, 8);
                arrSqlParams[0].Value = cwpRow["CWPProposalNo"];
                arrSqlParams[1] = new SqlParameter("@cwpDATE", SqlDbType.DateTime);
                arrSqlParams[1].Value = cwpRow["CWPDATE"];
                arrSqlParams[2] = new SqlParameter("@custID", SqlDbType.Int);
                arrSqlParams[2].Value = cwpRow["CustID"];
                arrSqlParams[3] = new SqlParameter("@custName", SqlDbType.VarChar, 200);
                arrSqlParams[3].Value = cwpRow["CustName"];
                arrSqlParams[4] = new SqlParameter("@fundID", SqlDbType.Int);
                arrSqlParams[4].Value = cwpRow["FundID"];
                arrSqlParams[5] = new SqlParameter("@amcID", SqlDbType.Int);
                arrSqlParams[5].Value = cwpRow["AMCID"];
                arrSqlParams[6] = new SqlParameter("@foliID", SqlDbType.Int);
                arrSqlParams[6].Value = cwpRow["FoliID"];
                arrSqlParams[7] = new SqlParameter("@fundFoliVal", SqlDbType.VarChar, 200);
                arrSqlParams[7].Value = cwpRow["FundFoliVal"];
                arrSqlParams[8] = new SqlParameter("@fundValue", SqlDbType.Decimal);
                arrSqlParams[8].Value = cwpRow["FundValue"];
                arrSqlParams[9] = new SqlParameter("@asON", SqlDbType.VarChar, 20);
                arrSqlParams[9].Value = cwpRow["AsOn"];
                arrSqlParams[10] = new SqlParameter("@investYears", SqlDbType.Int);
                arrSqlParams[10].Value = cwpRow["InvestYears"];
                arrSqlParams[11] = new SqlParameter("@growthRate", SqlDbType.Decimal);
                arrSqlParams[11].Value = cwpRow["GrowthRate"];
                arrSqlParams[12] = new SqlParameter("@investMode", SqlDbType.VarChar, 2);
                arrSqlParams[12].Value = cwpRow["InvestMode"];
                arrSqlParams[13] = new SqlParameter("@investRequiAmt", SqlDbType.Float);
                arrSqlParams[13].Value = cwpRow["InvestRequiAmt"];
                arrSqlParams[14] = new SqlParameter("@userID", SqlDbType.Int);
                arrSqlParams[14].Value = cwpRow["ModiBy"];
                // InputOutput sends the row's current CWPID (DBNull for a new plan) and receives
                // the id the procedure stored.
                arrSqlParams[15] = new SqlParameter("@cwpID", SqlDbType.Int);
                arrSqlParams[15].Direction = ParameterDirection.InputOutput;
                arrSqlParams[15].Value = cwpRow["CWPID"];
                arrSqlParams[16] = new SqlParameter("@IsAutoReedeme", SqlDbType.Bit);
                arrSqlParams[16].Value = cwpRow["IsAutoReedeme"];

                cnn = dataLibrary.GetConnection();
                trans = cnn.BeginTransaction();

                dataLibrary.ExecuteNonQuery(trans, System.Data.CommandType.StoredProcedure, storedProcName, arrSqlParams);

                // The id is read only after the procedure has run; a DBNull output makes
                // Convert.ToInt32 throw InvalidCastException, which rolls everything back.
                cwpID = Convert.ToInt32(arrSqlParams[15].Value);

                // The rules run in the same transaction, so master and rules are committed or
                // rolled back together.
                SaveWithdrawalRules(cwpID, cwpDetailTable, trans);

                trans.Commit();

                return cwpID;
            } catch (SqlException) {
                if (trans != null)
                {
                    trans.Rollback();
                }
                throw;
            } catch (OleDbException) {
                if (trans != null)
                {
                    trans.Rollback();
                }
                throw;
            } catch {
                if (trans != null)
                {
                    trans.Rollback();
                }
                throw;
            } finally
            {
                arrSqlParams = null;
            }
        }


        /// <summary>
        /// Replaces the stored rules of a plan with the rows of the table not marked deleted,
        /// inside the caller's transaction.
        /// </summary>
        private void SaveWithdrawalRules(int cwpID, DataTable cwpWithRulesData, IDbTransaction trans)
        {
            DataRow[] arrCWPRules = null;
            string storedProcNameRule = string.Empty;
            IDbDataParameter[] arrRuleParams = null;
            try
            {
                // All stored rules are deleted first, so every row not marked deleted is written
                // again below.
                dataLibrary.ExecuteNonQuery(trans, System.Data.CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "."
                                    + DBSettings.DBObjectOwner + ".[spCWPDetaDelete] " + cwpID);

                // Select with no filter returns the current rows only, so rows removed with
                // DataRow.Delete are skipped as well as rows whose RowStatus is Deleted.
                arrCWPRules = cwpWithRulesData.Select();
                storedProcNameRule = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".[spCWPDetaSave]";
                // The five parameter objects are created once, and only their values are
                // overwritten for each row.
                arrRuleParams = new IDbDataParameter[5];
                arrRuleParams[0] = new SqlParameter("@poliKey", SqlDbType.Int);
                arrRuleParams[1] = new SqlParameter("@withDrawalDate", SqlDbType.VarChar, 50);
                arrRuleParams[2] = new SqlParameter("@quotNo", SqlDbType.VarChar, 200);
                arrRuleParams[3] = new SqlParameter("@cwpID", SqlDbType.Int);
                arrRuleParams[4] = new SqlParameter("@cwpWithDrawalRuleID", SqlDbType.Int);
                foreach (DataRow dr in arrCWPRules)
                {
                    // Every stored rule was just deleted, so unchanged rows are written back
                    // too; only rows marked deleted are left out.
                    if (Convert.ToByte(dr["RowStatus"]) != Convert.ToByte(RowStatus.Deleted))
                    {
                        arrRuleParams[0].Value = dr["PoliKey"];
                        arrRuleParams[1].Value = dr["Withdrawal Date"];
                        arrRuleParams[2].Value = dr["Quotation No"];
                        // The id from the master save is used instead of any id held in the row,
                        // so the rules of a new plan get the id just created.
                        arrRuleParams[3].Value = cwpID;
                        // The row's old rule id is still passed even though all stored rules were
                        // deleted above.
                        arrRuleParams[4].Value = dr["CWPWithDrawalRuleID"];

                        dataLibrary.ExecuteNonQuery(trans, System.Data.CommandType.StoredProcedure, storedProcNameRule, arrRuleParams);
                    }
                }
            } catch (SqlException) {
                throw;
            } catch (OleDbException) {
                throw;
            } catch {
                throw;
            } finally {
                arrRuleParams = null;
            }

        } 
        #endregion
   }

}
