/*
 * Loads and saves one kind of quotation: a master row plus six detail tables, all through stored
 * procedures in the application database chosen by DBSettings. The read methods build SQL text
 * calls and return a DataTable, a single DataRow or a DataSet. The DataSet's table names are the
 * same strings SaveMasterDetail later uses to look the tables up. SaveMasterDetail opens one
 * transaction and saves the master row to learn the quotation ID. It then hands that ID and the
 * transaction to the private Save helpers, so every child write commits or rolls back together.
 * Most detail grid rows carry a RowStatus that the helpers use to choose between save, delete or
 * skip.
 */
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared;
using System;
using System.Data;
using System.Data.SqlClient;
using IDbDataParameter = System.Data.IDbDataParameter;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Holds no state besides the shared DataLib, so a fresh instance per call, which is how
    /// FreedomULIPMaster uses it, behaves the same as a reused one.
    /// </summary>
    class FreedomULIP
    {
        /// <summary>
        /// Supplies the database choice (DBInUse), connections, transactions and command execution
        /// for every method here.
        /// </summary>
        DataLib dataLibrary = null;
        internal FreedomULIP(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal DataTable GetQuotationData()
        {
            return null;
        }

        /// <summary>
        /// Returns the first row of the quotation list procedure, called with the argument 2, the
        /// given ID and a trailing 1. If the procedure returns no rows, Rows[0] throws
        /// IndexOutOfRangeException. The ID goes through Convert.ToInt32, so a null object becomes
        /// 0 and a non-numeric string throws FormatException while the command text is being built.
        /// </summary>
        internal DataRow GetMasterRow(object quotationID)
        {
            DataTable dt = null;

            try
            {
                // For quotationID 42 the text ends with "spFRUlipQuotationListGet 2,42,1". The
                // database and owner prefix come from DBSettings, so the same code targets
                // whichever database DataLib is using.
                dt = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFRUlipQuotationListGet 2," + Convert.ToInt32(quotationID) + ",1");
            }
            catch (SqlException)
            {
                // All three handlers rethrow with a bare throw, so the caller receives the
                // original exception and stack trace whatever its type.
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


            return dt.Rows[0];
        }

        /// <summary>
        /// Returns the whole quotation list from the same procedure GetMasterRow uses, but with
        /// only the argument 2: no ID and no trailing flag are passed.
        /// </summary>
        internal DataTable GetData()
        {
            DataTable dt = null;

            try
            {
                dt = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFRUlipQuotationListGet 2");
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


            return dt;
        }

        /// <summary>
        /// Accepts either a boxed int quotation ID or a DBParameters collection holding "QuotID"
        /// and "IsCalledFrom"; with a plain int, calledFrom stays 0. Builds a new DataSet of six
        /// tables in a fixed order, renaming each so SaveMasterDetail can find it by name. A
        /// failure in any query abandons the partly built set and rethrows.
        /// </summary>
        internal DataSet GetDetailData(object quotationObj)
        {
            DBParameters dbParams = null;

            DataTable dtInvestmentPattern = null;
            DataTable dtEquityFund = null;
            DataTable dtDebtFund = null;
            DataTable dtBalancedFund = null;
            DataTable dtRider = null;
            DataTable dtCashFlow = null;

            DataSet dsQuotationDetail = null;

            int quotationID = 0;
            int calledFrom = 0;


            try
            {
                // Only an exact boxed System.Int32 takes this branch; a long, short or string ID
                // falls through to the cast below.
                if (quotationObj.GetType() == typeof(int))
                {
                    quotationID = Convert.ToInt32(quotationObj);
                }
                else
                {
                    // The cast throws InvalidCastException for any object that is neither an int
                    // nor a DBParameters, and both "QuotID" and "IsCalledFrom" must be present.
                    dbParams = (DBParameters)quotationObj;

                    quotationID = Convert.ToInt32(dbParams.Item("QuotID").Value);
                    calledFrom = Convert.ToInt32(dbParams.Item("IsCalledFrom").Value);
                }



                dsQuotationDetail = new DataSet();

                // The names set here ("InvestmentpatternData" with a lower-case p,
                // "EquityFundData" and so on) must match the strings SaveMasterDetail indexes; an
                // unmatched name there yields a null table.
                dtInvestmentPattern = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spInvestmentPatternGet " + quotationID + "");
                dtInvestmentPattern.TableName = "InvestmentpatternData";
                dsQuotationDetail.Tables.Add(dtInvestmentPattern);

                // The three fund queries differ only in the category argument taken from
                // FundCategory. For quotation 5 with calledFrom 0 they send "5,1,0", then "5,2,0",
                // then "5,3,0".
                dtEquityFund = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRERecommendedFundGet " + quotationID + "," + Convert.ToInt32(FundCategory.Equity) + "," + calledFrom + "");
                dtEquityFund.TableName = "EquityFundData";
                dsQuotationDetail.Tables.Add(dtEquityFund);

                dtDebtFund = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRERecommendedFundGet " + quotationID + "," + Convert.ToInt32(FundCategory.Debt) + "," + calledFrom + "");
                dtDebtFund.TableName = "DebtFundData";
                dsQuotationDetail.Tables.Add(dtDebtFund);

                dtBalancedFund = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRERecommendedFundGet " + quotationID + "," + Convert.ToInt32(FundCategory.Balanced) + "," + calledFrom + "");
                dtBalancedFund.TableName = "BalancedFundData";
                dsQuotationDetail.Tables.Add(dtBalancedFund);

                // Only for quotation ID 0 is a second argument 1 passed to the rider query; any
                // other ID is passed alone.
                if (quotationID == 0)
                {
                    dtRider = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFRUlipRidersGet " + quotationID + "," + 1);
                }
                else
                {
                    dtRider = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFRUlipRidersGet " + quotationID);
                }
                dtRider.TableName = "RiderData";
                dsQuotationDetail.Tables.Add(dtRider);

                dtCashFlow = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFRUlipCashFlowGet " + quotationID + "");
                dtCashFlow.TableName = "CashFlowData";
                dsQuotationDetail.Tables.Add(dtCashFlow);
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

            return dsQuotationDetail;
        }

        /// <summary>
        /// Saves the master row and all detail tables in one transaction and returns the quotation
        /// ID that the master procedure writes back. quotationRow must have every column read
        /// below; a missing one throws ArgumentException, and if the transaction is already open it
        /// is rolled back.
        /// </summary>
        internal int SaveMasterDetail(DataRow quotationRow, DataSet quotationDetailData)
        {
            IDbTransaction dbTrans = null;
            IDbConnection dbConn;

            int retVal = 0;

            IDbDataParameter[] dbParams = null;

            string procedureName = "";

            DataTable dtInvestmentPattern = null;
            DataTable dtEquityFund = null;
            DataTable dtDebtFund = null;
            DataTable dtBalancedFund = null;
            DataTable dtRider = null;
            DataTable dtCashFlow = null;

            try
            {
                procedureName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spQuotationSave";

                // Tables are looked up by the names GetDetailData assigns. A table absent from the
                // set comes back null and fails inside its helper, which rolls back everything.
                dtInvestmentPattern = quotationDetailData.Tables["InvestmentpatternData"];
                dtEquityFund = quotationDetailData.Tables["EquityFundData"];
                dtDebtFund = quotationDetailData.Tables["DebtFundData"];
                dtBalancedFund = quotationDetailData.Tables["BalancedFundData"];
                dtRider = quotationDetailData.Tables["RiderData"];
                dtCashFlow = quotationDetailData.Tables["CashFlowData"];

                dbParams = new IDbDataParameter[6];

                // This starting value is overwritten by @quotationID's output value after the
                // master save, and that output value is what the method returns.
                if (quotationRow["QuotID"] == System.DBNull.Value)
                {
                    retVal = 0;
                }
                else
                {
                    retVal = Convert.ToInt32(quotationRow["QuotID"]);
                }

                dbParams[0] = new SqlParameter("@quotationNumber", SqlDbType.VarChar, 8);
                dbParams[0].Value = quotationRow["QuotNumb"];

                dbParams[1] = new SqlParameter("@quotationDate", SqlDbType.SmallDateTime);
                dbParams[1].Value = quotationRow["QuotDate"];

                dbParams[2] = new SqlParameter("@customerName", SqlDbType.VarChar, 40);
                dbParams[2].Value = quotationRow["CustName"];

                // The same literal 2 is passed as the quotation type to IsDupQuotation in
                // FreedomULIPMaster.
                dbParams[3] = new SqlParameter("@quotType", SqlDbType.Int);
                dbParams[3].Value = 2;

                // InputOutput: the row's QuotID, possibly DBNull, goes in, and the procedure's
                // value comes back in this same parameter object, which is read right after the
                // execute call.
                dbParams[4] = new SqlParameter("@quotationID", SqlDbType.Int);
                dbParams[4].Direction = ParameterDirection.InputOutput;
                dbParams[4].Value = quotationRow["QuotID"];

                dbParams[5] = new SqlParameter("@userID", SqlDbType.Int);
                dbParams[5].Value = quotationRow["ModiBy"];

                // Every command below runs through dbTrans, so all of them share this connection
                // and commit or roll back as a unit.
                dbConn = dataLibrary.GetConnection();
                dbTrans = dbConn.BeginTransaction();

                //Master Data Save
                dataLibrary.ExecuteNonQuery(dbTrans, CommandType.StoredProcedure, procedureName, dbParams);

                // The detail save and every helper use this ID, so child rows attach to the
                // quotation ID produced inside the same uncommitted transaction.
                retVal = Convert.ToInt32(dbParams[4].Value);

                //Detail Data Save
                procedureName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFRULIPQuotDetaSave";

                // Each of the 25 parameters is fed from one quotationRow column, except
                // @quotationID, which takes retVal.
                dbParams = new IDbDataParameter[25];

                dbParams[0] = new SqlParameter("@quotationID", SqlDbType.Int);
                dbParams[0].Value = retVal;

                dbParams[1] = new SqlParameter("@dob", SqlDbType.SmallDateTime);
                dbParams[1].Value = quotationRow["Dob"];

                dbParams[2] = new SqlParameter("@age", SqlDbType.Int);
                dbParams[2].Value = quotationRow["Age"];

                dbParams[3] = new SqlParameter("@modeofPaym", SqlDbType.Int);
                dbParams[3].Value = quotationRow["ModeOfPaym"];

                dbParams[4] = new SqlParameter("@term", SqlDbType.Int);
                dbParams[4].Value = quotationRow["Term"];

                dbParams[5] = new SqlParameter("@inveTerm", SqlDbType.Int);
                dbParams[5].Value = quotationRow["InveTerm"];

                dbParams[6] = new SqlParameter("@instAmt", SqlDbType.Int);
                dbParams[6].Value = quotationRow["InstAmou"];

                dbParams[7] = new SqlParameter("@equiEntrLoad", SqlDbType.Decimal);
                dbParams[7].Value = quotationRow["EquiEntrLoad"];

                dbParams[8] = new SqlParameter("@balaEntrLoad", SqlDbType.Decimal);
                dbParams[8].Value = quotationRow["BalaEntrLoad"];

                dbParams[9] = new SqlParameter("@debtEntrLoad", SqlDbType.Decimal);
                dbParams[9].Value = quotationRow["DebtEntrLoad"];

                dbParams[10] = new SqlParameter("@insuComp", SqlDbType.Int);
                dbParams[10].Value = quotationRow["InsuComp"];

                dbParams[11] = new SqlParameter("@insuProd", SqlDbType.VarChar, 50);
                dbParams[11].Value = quotationRow["InsuProd"];

                dbParams[12] = new SqlParameter("@sumAssu", SqlDbType.Int);
                dbParams[12].Value = quotationRow["SumAssu"];

                dbParams[13] = new SqlParameter("@premium", SqlDbType.Int);
                dbParams[13].Value = quotationRow["Premium"];

                dbParams[14] = new SqlParameter("@riskCovePC", SqlDbType.Decimal);
                dbParams[14].Value = quotationRow["RiskCovePC"];

                dbParams[15] = new SqlParameter("@riskCoverGrowPC", SqlDbType.Decimal);
                dbParams[15].Value = quotationRow["RiskCoverGrowPC"];

                dbParams[16] = new SqlParameter("@isGrowComp", SqlDbType.Decimal);
                dbParams[16].Value = quotationRow["IsGrowComp"];

                dbParams[17] = new SqlParameter("@applyRiskGrowAt", SqlDbType.Int);
                dbParams[17].Value = quotationRow["ApplyRiskGrowAt"];

                dbParams[18] = new SqlParameter("@scenID", SqlDbType.Int);
                dbParams[18].Value = quotationRow["ScenID"];

                dbParams[19] = new SqlParameter("@isCovePage", SqlDbType.Decimal);
                dbParams[19].Value = quotationRow["IsCovePage"];

                dbParams[20] = new SqlParameter("@isInveLoadBrea", SqlDbType.Decimal);
                dbParams[20].Value = quotationRow["IsInveLoadBrea"];

                dbParams[21] = new SqlParameter("@isMarkScen", SqlDbType.Decimal);
                dbParams[21].Value = quotationRow["IsMarkScen"];

                dbParams[22] = new SqlParameter("@isInsuBeni", SqlDbType.Decimal);
                dbParams[22].Value = quotationRow["IsInsuBeni"];

                dbParams[23] = new SqlParameter("@isFundReco", SqlDbType.Decimal);
                dbParams[23].Value = quotationRow["IsFundReco"];

                dbParams[24] = new SqlParameter("@isGraph", SqlDbType.Decimal);
                dbParams[24].Value = quotationRow["IsGraph"];

                dataLibrary.ExecuteNonQuery(dbTrans, CommandType.StoredProcedure, procedureName, dbParams);

                // Children are written in this order after the detail row. Any exception from a
                // helper propagates here, reaches the catch blocks and also undoes the master and
                // detail writes.
                SaveInvestmentPattern(retVal, dtInvestmentPattern, dbTrans);

                SaveRiderInfo(retVal, dtRider, dbTrans);

                SaveCashFlowInfo(retVal, dtCashFlow, dbTrans);

                SaveRecommendedFunds(retVal, dtEquityFund, FundCategory.Equity, dbTrans);

                SaveRecommendedFunds(retVal, dtDebtFund, FundCategory.Debt, dbTrans);

                SaveRecommendedFunds(retVal, dtBalancedFund, FundCategory.Balanced, dbTrans);


                // Commit runs only after all six child tables are written, and the ID is returned
                // only on that path.
                dbTrans.Commit();

                return retVal;
            }
            catch (SqlException)
            {
                // dbTrans is still null when the failure happened before BeginTransaction, for
                // example a missing master column or a connection error, so there is nothing to
                // roll back.
                if (dbTrans != null)
                {
                    dbTrans.Rollback();
                }
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                if (dbTrans != null)
                {
                    dbTrans.Rollback();
                }
                throw;
            }
            catch
            {
                if (dbTrans != null)
                {
                    dbTrans.Rollback();
                }
                throw;
            }
            finally
            {
                dbParams = null;
            }
        }

        private void SaveInvestmentPattern(int quotationID, DataTable investmentPatternData, IDbTransaction trans)
        {
            DataRow[] dataRows = null;
            string procedureName = "";
            IDbDataParameter[] dbParams = null;

            try
            {
                // Select() with no filter returns every row, including rows whose status leads to
                // no command.
                dataRows = investmentPatternData.Select();

                procedureName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spInvestmentPatternSave";

                // The five parameter objects are created once and their values are overwritten per
                // row, so each ExecuteNonQuery sees the current row's values.
                dbParams = new IDbDataParameter[5];
                dbParams[0] = new SqlParameter("@ageFrom", SqlDbType.TinyInt);
                dbParams[1] = new SqlParameter("@ageTo", SqlDbType.TinyInt);
                dbParams[2] = new SqlParameter("@riskAppetiteID", SqlDbType.TinyInt);
                dbParams[3] = new SqlParameter("@quotationID", SqlDbType.Int);
                dbParams[4] = new SqlParameter("@investmentpatternID", SqlDbType.Int);

                foreach (DataRow dr in dataRows)
                {
                    if (Convert.ToByte(dr["RowStatus"]) == Convert.ToByte(RowStatus.AddedInGridView) || Convert.ToByte(dr["RowStatus"]) == Convert.ToByte(RowStatus.ModifiedInGridView))
                    {
                        dbParams[0].Value = dr["AgeFrom"];
                        dbParams[1].Value = dr["AgeTo"];
                        dbParams[2].Value = dr["RiskAppeID"];
                        dbParams[3].Value = quotationID;
                        dbParams[4].Value = dr["InvePattID"];

                        dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, procedureName, dbParams);
                    }
                    else if (Convert.ToByte(dr["RowStatus"]) == Convert.ToByte(RowStatus.DeletedInGridView))
                    {
                        // IDs that are DBNull or 0 are skipped, so the delete procedure only ever
                        // receives non-zero IDs.
                        if (dr["InvePattID"] != System.DBNull.Value)
                        {
                            if (Convert.ToInt32(dr["InvePattID"]) != 0)
                            {
                                dataLibrary.ExecuteNonQuery(trans, CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spInvestmentPatternDelete " + Convert.ToInt32(dr["InvePattID"]));
                            }
                        }
                    }
                }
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
            finally
            {
                dbParams = null;
            }
        }

        /// <summary>
        /// Category codes sent as integers to spRERecommendedFundGet, and used by SaveMasterDetail
        /// to tag which fund table is written: Equity 1, Debt 2, Balanced 3.
        /// </summary>
        private enum FundCategory : byte
        {
            Equity = 1,
            Debt = 2,
            Balanced = 3
        }

        /// <summary>
        /// Replaces the recommended funds of one category wholesale. It first deletes every stored
        /// recommendation the database reports as selected for this quotation, then inserts one row
        /// per fund in the supplied table that is marked "Select". Reads and writes run on the
        /// caller's transaction so they see uncommitted master changes.
        /// </summary>
        private void SaveRecommendedFunds(int quotationID, DataTable recommendedFundData, FundCategory fundCategory, IDbTransaction trans)
        {
            DataRow[] dataRows = null;
            string procedureName = "";
            IDbDataParameter[] dbParams = null;
            DataTable dtRecoFund = null;

            try
            {
                // Unlike the same query in GetDetailData, this call passes only the ID and the
                // category, with no calledFrom argument.
                dtRecoFund = dataLibrary.GetDataTable(trans, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRERecommendedFundGet " + quotationID + "," + Convert.ToInt32(fundCategory) + "");

                // Only rows flagged Select = 1 that also carry a QuotID are deleted below.
                dataRows = dtRecoFund.Select("Select = 1 AND QuotID  IS Not null");


                foreach (DataRow dr2 in dataRows)
                {
                    // Rows without a RecoID cannot be addressed by the delete procedure and are
                    // left in place.
                    if (dr2["RecoID"] != System.DBNull.Value)
                    {
                        dataLibrary.ExecuteNonQuery(trans, CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRecommendedFundDelete " + Convert.ToInt32(dr2["RecoID"]));
                    }
                }

                procedureName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRecommendedFundSave";

                dbParams = new IDbDataParameter[2];

                // Inserts come from the caller's table, not the database copy. For a grid with
                // funds 7 and 9 selected, two save calls are made, with @fundID 7 and then 9,
                // whatever was deleted above.
                foreach (DataRow dr in recommendedFundData.Select("Select = 1"))
                {
                    dbParams[0] = new SqlParameter("@quotationID", SqlDbType.Int);
                    dbParams[1] = new SqlParameter("@fundID", SqlDbType.Int);

                    dbParams[0].Value = quotationID;
                    dbParams[1].Value = dr["FundID"];

                    dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, procedureName, dbParams);
                }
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
            finally
            {
                dbParams = null;
            }
        }


        /// <summary>
        /// Applies only the differences in one fund table. Rows that are selected but have no
        /// QuotID are inserted; rows that are deselected but still carry a QuotID and a non-null
        /// RecoID are deleted. Unlike the category overload, it reads no database state and sends
        /// no category. Inserts run before deletes, both on the caller's transaction.
        /// </summary>
        private void SaveRecommendedFunds(int quotationID, DataTable recommendedFundData, IDbTransaction trans)
        {
            DataRow[] dataRowsAdd = null;
            DataRow[] dataRowsDel = null;

            string procedureName = "";
            IDbDataParameter[] dbParams = null;

            try
            {
                procedureName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRecommendedFundSave";

                dbParams = new IDbDataParameter[2];


                // These are DataTable filter expressions; "Select" is a column of the grid table
                // holding 1 or 0, and QuotID is tested for null.
                dataRowsAdd = recommendedFundData.Select("Select = 1 AND QuotID  IS null");

                dataRowsDel = recommendedFundData.Select("Select = 0 AND QuotID  IS Not null");


                foreach (DataRow dr in dataRowsAdd)
                {
                    dbParams[0] = new SqlParameter("@quotationID", SqlDbType.Int);
                    dbParams[1] = new SqlParameter("@fundID", SqlDbType.Int);

                    dbParams[0].Value = quotationID;
                    dbParams[1].Value = dr["FundID"];

                    dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, procedureName, dbParams);
                }

                foreach (DataRow dr2 in dataRowsDel)
                {
                    if (dr2["RecoID"] != System.DBNull.Value)
                    {
                        dataLibrary.ExecuteNonQuery(trans, CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spRecommendedFundDelete " + Convert.ToInt32(dr2["RecoID"]));
                    }
                }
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
            finally
            {
                dbParams = null;
            }
        }

        /// <summary>
        /// Sends each cash flow row that did not come unchanged from the database. Added or
        /// modified rows go to the save procedure with their CashID. Every other status left after
        /// the filter is handled as a delete, sent only when CashID is non-null and non-zero. For
        /// example, a DeletedInGridView row with CashID 14 runs "spCashFlowDelete 14", while the
        /// same status with CashID 0 sends nothing.
        /// </summary>
        private void SaveCashFlowInfo(int quotationID, DataTable cashFlowData, IDbTransaction trans)
        {
            string procedureName = "";
            DataRow[] dataRows = null;
            IDbDataParameter[] dbParams = null;

            try
            {
                // The filter has the form "RowStatus <> n", where n is the byte value of
                // OldRowFromDB, so unchanged rows never reach the loop.
                dataRows = cashFlowData.Select("RowStatus <> " + Convert.ToByte(RowStatus.OldRowFromDB));

                procedureName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFRUlipCashFlowSave ";

                dbParams = new IDbDataParameter[4];
                dbParams[0] = new SqlParameter("@cashID", SqlDbType.Int);
                dbParams[1] = new SqlParameter("@quotationID", SqlDbType.Int);
                dbParams[2] = new SqlParameter("@cashYear", SqlDbType.Int);
                dbParams[3] = new SqlParameter("@amount", SqlDbType.Int);

                foreach (DataRow dr in dataRows)
                {
                    if (Convert.ToByte(dr["RowStatus"]) == Convert.ToByte(RowStatus.AddedInGridView) || Convert.ToByte(dr["RowStatus"]) == Convert.ToByte(RowStatus.ModifiedInGridView))
                    {
                        dbParams[0].Value = dr["CashID"];
                        dbParams[1].Value = quotationID;
                        dbParams[2].Value = dr["CashYear"];
                        dbParams[3].Value = dr["Amount"];

                        dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, procedureName, dbParams);
                    }
                    else
                    {
                        if (dr["CashID"] != System.DBNull.Value)
                        {
                            if (Convert.ToInt32(dr["CashID"]) != 0)
                            {
                                dataLibrary.ExecuteNonQuery(trans, CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCashFlowDelete " + Convert.ToInt32(dr["CashID"]));
                            }
                        }
                    }
                }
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
            finally
            {
                dbParams = null;
            }
        }

        /// <summary>
        /// Sends every rider row to the save procedure, with no regard to row status. Blank or null
        /// cells become DBNull. "RideID" decides between update and insert on the database side.
        /// The column name "Year Upto" contains a space and must match the grid table exactly.
        /// </summary>
        private void SaveRiderInfo(int quotationID, DataTable riderData, IDbTransaction trans)
        {
            string procedureName = "";

            IDbDataParameter[] dbParams = null;

            try
            {
                procedureName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFRUlipRidersSave ";

                dbParams = new IDbDataParameter[5];
                dbParams[0] = new SqlParameter("@quotationID", SqlDbType.Int);
                dbParams[1] = new SqlParameter("@riderType", SqlDbType.Int);
                dbParams[2] = new SqlParameter("@riderSum", SqlDbType.Int);
                dbParams[3] = new SqlParameter("@yearUpto", SqlDbType.Int);
                dbParams[4] = new SqlParameter("@rideID", SqlDbType.Int);

                // The parameter objects are shared across rows, but all five values are set on
                // every pass, so no value carries over from one rider row to the next.
                foreach (DataRow dr in riderData.Rows)
                {
                    dbParams[0].Value = quotationID;

                    // Convert.ToString on a DBNull cell returns an empty string, so DBNull cells
                    // also take this branch and are sent as DBNull.
                    if (dr["RideType"] == null || Convert.ToString(dr["RideType"]) == "")
                    {
                        dbParams[1].Value = System.DBNull.Value;
                    }
                    else
                    {
                        dbParams[1].Value = dr["RideType"];
                    }

                    if (dr["Sum"] == null || Convert.ToString(dr["Sum"]) == "")
                    {
                        dbParams[2].Value = System.DBNull.Value;
                    }
                    else
                    {
                        dbParams[2].Value = dr["Sum"];
                    }

                    if (dr["Year Upto"] == null || Convert.ToString(dr["Year Upto"]) == "")
                    {
                        dbParams[3].Value = System.DBNull.Value;
                    }
                    else
                    {
                        dbParams[3].Value = dr["Year Upto"];
                    }

                    if (dr["RideID"] == null || Convert.ToString(dr["RideID"]) == "")
                    {
                        dbParams[4].Value = System.DBNull.Value;
                    }
                    else
                    {
                        dbParams[4].Value = dr["RideID"];
                    }
                    // One save call is made per row; an empty rider table issues no command.
                    dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, procedureName, dbParams);
                }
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
            finally
            {
                dbParams = null;
            }
        }

        /// <summary>
        /// Deletes one quotation by running spQuotationDelete with the integer ID in its own
        /// transaction, and returns true once that commits. A failure surfaces as an exception
        /// rather than a false result. The ID goes through Convert.ToInt32, so a null object
        /// becomes 0.
        /// </summary>
        internal bool DeleteMasterDetail(object quotationID)
        {
            bool retVal = false;
            IDbTransaction dbTrans = null;
            IDbConnection dbConn;
            string procedureName = "";

            try
            {

                procedureName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spQuotationDelete " + Convert.ToInt32(quotationID);

                dbConn = dataLibrary.GetConnection();
                dbTrans = dbConn.BeginTransaction();

                dataLibrary.ExecuteNonQuery(dbTrans, CommandType.Text, procedureName);

                dbTrans.Commit();

                retVal = true;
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
            finally
            {
                // The transaction is disposed whether or not Commit ran.
                if (dbTrans != null)
                {
                    dbTrans.Dispose();
                }
            }


            return retVal;
        }
    }
}
