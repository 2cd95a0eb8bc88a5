/*
 * Reads and writes one planning quotation as a master row plus named detail tables, using stored
 * procedures qualified with the database name and object owner from DBSettings. GetMasterRow and
 * GetDetailData build the data a caller edits. SaveMasterDetail takes the same tables back by name
 * and writes them in one transaction: the quotation header first, so that its output ID can key
 * the plan row and every detail row saved after it. Detail rows carry a RowStatus column that
 * selects insert-or-update, delete or skip, while recommended funds are replaced wholesale for
 * each FundCategory. All commands go through the single DataLib passed to the constructor.
 */
#region

using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using Bralerio.AppServices.Exception;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

#endregion

namespace
    Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// MagicPlanDreamzMaster creates a new instance for each call; the only state it holds is the
    /// DataLib.
    /// </summary>
    internal class MagicPlanDreamz
    {
        /// <summary>
        /// Supplies connections, transactions and the DBInUse value that selects the database name
        /// used in every command string.
        /// </summary>
        private readonly DataLib dataLibrary = null;

        /// <summary>
        /// The values are sent to the procedures as integers: Convert.ToInt32(FundCategory.Debt)
        /// gives 2, so the debt query reads spRERecommendedFundGet id,2,... and the byte backing
        /// type never reaches the database.
        /// </summary>
        private enum FundCategory : byte
        {
            Equity = 1,
            Debt = 2,
            Balanced = 3
        }

        #region Constructors

        /// <summary>
        /// Overloaded Ctor.
        /// </summary>
        /// <param name="dataLib">Data Library instance.</param>
        internal MagicPlanDreamz(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        internal DataTable GetQuotationData()
        {
            return null;
        }

        #region Get Methods

        /// <summary>
        /// Gets the Quotation - Master data for the requested Quotation ID.
        /// </summary>
        /// <param name="quotationID">Quotation ID.</param>
        /// <returns>Quotation - Master Data Row.</returns>
        internal DataRow GetMasterRow(object quotationID)
        {
            // Returns the first row when the procedure finds the quotation. Otherwise it returns a
            // new detached row with the result table's columns, which are DBNull unless a column
            // has a default. If such a row's QuotID stays DBNull, SaveMasterDetail reads it as 0.
            DataTable quotation = null;

            try
            {
                // ToIdLiteral turns the ID into a plain integer literal, so 42 and "42" both
                // produce spMagiPlanDreamzGet 42; a null, DBNull or blank ID leaves the procedure
                // with no argument.
                quotation =
                    dataLibrary.
                        GetDataTable(
                            "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                            ".spMagiPlanDreamzGet " + ToIdLiteral(quotationID));

                // Only the first row is returned, even when the procedure yields more than one.
                if (quotation.Rows.Count > 0)
                    return quotation.Rows[0];
                else
                    return quotation.NewRow();
            }
            catch (SqlException)
            {
                // The three handlers all rethrow unchanged with throw;, so callers see the
                // original exception type and stack trace.
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Calls the same procedure as GetMasterRow but with no argument, and returns the whole
        /// table rather than a single row.
        /// </summary>
        internal DataTable GetData()
        {
            DataTable quotation = null;

            try
            {
                quotation =
                    dataLibrary.
                        GetDataTable(
                            "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                            ".spMagiPlanDreamzGet ");
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            return quotation;
        }

        /// <summary>
        /// Gets Quotation - Detail Data for the requested Quotation.
        /// </summary>
        /// <param name="quotationObj">Quotation ID, or parameters holding it.</param>
        /// <param name="scenID">Scenario ID.</param>
        /// <returns>DataSet containing Quotation's Detail Data.</returns>
        internal DataSet GetDetailData(object quotationObj, int scenID)
        {
            DataTable investmentPattern = null;
            DBParameters sqlParams = null;
            DataTable equityFund = null;
            DataTable debtFund = null;
            DataTable balancedFund = null;
            DataTable riskApp = null;
            DataTable performance = null;
            DataSet quotationDetail = null;

            DataTable cusdetails = null;

            DataTable dreamzDetail = null;


            int quotationID = 0;
            // isCalledFrom stays 0 when a plain int ID is passed and is read only from
            // DBParameters; it becomes the third argument of each of the three fund queries below.
            int isCalledFrom = 0;

            try
            {
                // The check is for int exactly, so a boxed long or string also takes the cast path
                // and throws InvalidCastException; a null quotationObj throws
                // NullReferenceException at GetType.
                if (quotationObj.GetType() == typeof (int))
                {
                    quotationID = Convert.ToInt32(quotationObj);
                }
                else
                {
                    sqlParams = (DBParameters) quotationObj;
                    // Convert.ToInt32 accepts numbers and numeric text, so a QuotID parameter
                    // holding "15" yields 15.
                    quotationID = Convert.ToInt32(sqlParams["QuotID"].Value);
                    isCalledFrom = Convert.ToInt32(sqlParams["IsCalledFrom"].Value);
                }

                quotationDetail = new DataSet();

                // Because quotationID is an int by this point, concatenation yields a bare number,
                // as in spInvestmentPatternGet 15.
                investmentPattern =
                    dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." +
                                             DBSettings.DBObjectOwner + ".spInvestmentPatternGet " + quotationID);
                // The table names are a contract: SaveMasterDetail looks tables up by these names,
                // so renaming one here makes that save read a null table.
                investmentPattern.TableName = "InvestmentpatternData";
                quotationDetail.Tables.Add(investmentPattern);

                // CustomerData repeats the master query that GetMasterRow runs for the same ID, so
                // the set also carries the master data as a table.
                cusdetails =
                    dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." +
                                             DBSettings.DBObjectOwner +
                                             ".spMagiPlanDreamzGet " + quotationID);
                cusdetails.TableName = "CustomerData";
                quotationDetail.Tables.Add(cusdetails);


                // ObjectiveData is the table that SaveDreamzDeta later writes back row by row,
                // according to each row's RowStatus.
                dreamzDetail =
                    dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." +
                                             DBSettings.DBObjectOwner +
                                             ".spMagiPlanDreamzGetData " + quotationID);
                dreamzDetail.TableName = "ObjectiveData";
                quotationDetail.Tables.Add(dreamzDetail);

                // The three fund queries differ only in category: for quotation 15 with
                // IsCalledFrom 0 they run spRERecommendedFundGet 15,1,0, then 15,2,0, then 15,3,0.
                equityFund =
                    dataLibrary.GetDataTable(
                        "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." +
                        DBSettings.DBObjectOwner + ".spRERecommendedFundGet " + quotationID + "," +
                        Convert.ToInt32(FundCategory.Equity) + "," + isCalledFrom);
                equityFund.TableName = "EquityFundData";
                quotationDetail.Tables.Add(equityFund);

                debtFund =
                    dataLibrary.GetDataTable(
                        "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." +
                        DBSettings.DBObjectOwner + ".spRERecommendedFundGet " + quotationID + "," +
                        Convert.ToInt32(FundCategory.Debt) + "," + isCalledFrom);
                debtFund.TableName = "DebtFundData";
                quotationDetail.Tables.Add(debtFund);

                balancedFund =
                    dataLibrary.GetDataTable(
                        "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." +
                        DBSettings.DBObjectOwner + ".spRERecommendedFundGet " + quotationID + "," +
                        Convert.ToInt32(FundCategory.Balanced) + "," + isCalledFrom);
                balancedFund.TableName = "BalancedFundData";
                quotationDetail.Tables.Add(balancedFund);

                // The risk appetite query takes no argument, so this table does not depend on the
                // quotation.
                riskApp =
                    dataLibrary.
                        GetDataTable(
                            "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                            ".spRiskAppetiteGet ");
                riskApp.TableName = "RiskAppData";
                quotationDetail.Tables.Add(riskApp);

                // Performance depends only on scenID; GetScenarioDetail runs this same query on
                // its own.
                performance =
                    dataLibrary.
                        GetDataTable(
                            "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                            ".spScenarioPerformanceDetailsGet " + scenID);
                performance.TableName = "PerformanceData";
                quotationDetail.Tables.Add(performance);
                
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }

            // Tables appear in insertion order: investment pattern, customer, objective, equity,
            // debt, balanced, risk appetite, performance.
            return quotationDetail;
        }

        /// <summary>
        /// Returns the same data that GetDetailData stores as PerformanceData, but with the table
        /// name left as the data library sets it.
        /// </summary>
        internal DataTable GetScenarioDetail(int scenID)
        {
            DataTable performance = null;
            try
            {

                performance =
                    dataLibrary.
                        GetDataTable(
                            "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                            ".spScenarioPerformanceDetailsGet " + scenID);

            }
            catch
            {
                throw;
            }

            return performance;
        }


        #endregion

        #region Save/Update Methods

        /// <summary>
        /// Saves the Quotation - Master and Detail Data in the database.
        /// </summary>
        /// <param name="quotationRow">Master Row to save.</param>
        /// <param name="quotationDetailData">Detail DataSet to save.</param>
        /// <returns>Quotation ID.</returns>
        internal int SaveMasterDetail(DataRow quotationRow, DataSet quotationDetailData)
        {
            // Runs as one transaction in this order: quotation header, plan row, investment
            // pattern, objectives, then funds. It commits only after every step succeeds, and on
            // any exception it rolls back before rethrowing.
            IDbTransaction trans = null;
            IDbConnection conn = null;
            int quotationID = 0;
            IDbDataParameter[] sqlParam = null;
            string sqlQuery = "";
            DataTable investmentPatternData = null;
            DataTable equityFundData = null;
            DataTable debtFundData = null;
            DataTable balancedFundData = null;
            DataTable dreamzDetaData = null;

            try
            {
                sqlQuery = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                           ".spQuotationSave";

                // DataTableCollection returns null for an absent name rather than throwing; a null
                // table then fails inside its save and rolls the whole quotation back.
                investmentPatternData = quotationDetailData.Tables["InvestmentpatternData"];
                equityFundData = quotationDetailData.Tables["EquityFundData"];
                debtFundData = quotationDetailData.Tables["DebtFundData"];
                balancedFundData = quotationDetailData.Tables["BalancedFundData"];
                dreamzDetaData = quotationDetailData.Tables["ObjectiveData"];

                sqlParam = new IDbDataParameter[6];
                // A DBNull QuotID is read as 0 here; the value is replaced from the output
                // parameter once the header procedure has run.
                if (quotationRow["QuotID"] == DBNull.Value)
                {
                    quotationID = 0;
                }
                else
                {
                    quotationID = Convert.ToInt32(quotationRow["QuotID"]);
                }
                sqlParam[0] = new SqlParameter("@quotationNumber", SqlDbType.VarChar, 8);
                sqlParam[0].Value = quotationRow["QuotNumb"];
                sqlParam[1] = new SqlParameter("@quotationDate", SqlDbType.SmallDateTime);
                sqlParam[1].Value = quotationRow["QuotDate"];
                sqlParam[2] = new SqlParameter("@customerName", SqlDbType.VarChar, 40);
                sqlParam[2].Value = quotationRow["CustName"];
                sqlParam[3] = new SqlParameter("@quotType", SqlDbType.Int);
                // Fixed quotation type 3; MagicPlanDreamzMaster.IsDupQuotation passes the same 3
                // to its duplicate check.
                sqlParam[3].Value = 3;
                sqlParam[4] = new SqlParameter("@quotationID", SqlDbType.Int);
                // InputOutput sends the row's QuotID, possibly DBNull, and receives the stored
                // quotation ID back in sqlParam[4].Value.
                sqlParam[4].Direction = ParameterDirection.InputOutput;
                sqlParam[4].Value = quotationRow["QuotID"];
                sqlParam[5] = new SqlParameter("@userID", SqlDbType.Int);
                sqlParam[5].Value = quotationRow["ModiBy"];

                // Every statement below runs on trans, so all writes share one connection and
                // commit or roll back together.
                conn = dataLibrary.GetConnection();
                trans = conn.BeginTransaction();

                dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sqlQuery, sqlParam);

                // The ID read back here keys the plan row and every detail save, which is why the
                // header must be saved first.
                quotationID = Convert.ToInt32(sqlParam[4].Value);
                sqlQuery = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                           ".spMagicPlanDreamzSave";
                // A fresh array is built for the plan procedure because its parameter names and
                // types differ from the header's.
                sqlParam = new IDbDataParameter[15];


                sqlParam[0] = new SqlParameter("@quotationID", SqlDbType.Int);
                sqlParam[0].Value = quotationID;

                sqlParam[1] = new SqlParameter("@dob", SqlDbType.SmallDateTime);
                sqlParam[1].Value = quotationRow["Dob"];
                sqlParam[2] = new SqlParameter("@age", SqlDbType.Int);
                sqlParam[2].Value = quotationRow["Age"];
                sqlParam[3] = new SqlParameter("@modeofPaym", SqlDbType.Int);
                sqlParam[3].Value = quotationRow["ModeOfPaym"];
                sqlParam[4] = new SqlParameter("@scenID", SqlDbType.Int);
                sqlParam[4].Value = quotationRow["ScenID"];
                sqlParam[5] = new SqlParameter("@equiEntrLoad", SqlDbType.Decimal);
                sqlParam[5].Value = quotationRow["EquiEntrLoad"];
                sqlParam[6] = new SqlParameter("@balaEntrLoad", SqlDbType.Decimal);
                sqlParam[6].Value = quotationRow["BalaEntrLoad"];
                sqlParam[7] = new SqlParameter("@debtEntrLoad", SqlDbType.Decimal);
                sqlParam[7].Value = quotationRow["DebtEntrLoad"];
                sqlParam[8] = new SqlParameter("@isCovePage", SqlDbType.Decimal);
                sqlParam[8].Value = quotationRow["IsCovePage"];
                sqlParam[9] = new SqlParameter("@isObjePage", SqlDbType.Decimal);
                sqlParam[9].Value = quotationRow["IsObjePage"];
                sqlParam[10] = new SqlParameter("@isMarkScen", SqlDbType.Decimal);
                sqlParam[10].Value = quotationRow["IsMarkScen"];
                sqlParam[11] = new SqlParameter("@isBeniOver", SqlDbType.Decimal);
                sqlParam[11].Value = quotationRow["IsBeniOver"];
                sqlParam[12] = new SqlParameter("@isWithPlan", SqlDbType.Decimal);
                sqlParam[12].Value = quotationRow["IsWithPlan"];
                sqlParam[13] = new SqlParameter("@isFundReco", SqlDbType.Decimal);
                sqlParam[13].Value = quotationRow["IsFundReco"];
                sqlParam[14] = new SqlParameter("@MembID", SqlDbType.Int);
                sqlParam[14].Value = quotationRow["MembID"];
                dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sqlQuery, sqlParam);

                // Detail saves come after the plan row so that each receives the same quotationID;
                // funds come last, in the order equity, debt, balanced.
                SaveInvestmentPattern(quotationID, investmentPatternData, trans);


                SaveDreamzDeta(quotationID, dreamzDetaData, trans);

                SaveRecommendedFunds(quotationID, equityFundData, FundCategory.Equity, trans);
                SaveRecommendedFunds(quotationID, debtFundData, FundCategory.Debt, trans);
                SaveRecommendedFunds(quotationID, balancedFundData, FundCategory.Balanced, trans);

                // Commit happens only after every detail save; an exception before this point
                // reaches a catch that rolls the whole quotation back.
                trans.Commit();

                return quotationID;
            }
            catch (SqlException)
            {
                // trans is still null if GetConnection or BeginTransaction threw, and in that case
                // there is nothing to roll back.
                if (trans != null)
                {
                    trans.Rollback();
                }

                throw;
            }
            catch (OleDbException)
            {
                if (trans != null)
                {
                    trans.Rollback();
                }

                throw;
            }
            catch
            {
                if (trans != null)
                {
                    trans.Rollback();
                }

                throw;
            }
            finally
            {
                sqlParam = null;
            }
        }

        /// <summary>
        /// Saves the Investment Pattern data for the Quotation.
        /// </summary>
        /// <param name="quotationID">Quotation ID.</param>
        /// <param name="investmentPatternData">Investment Pattern Data.</param>
        /// <param name="trans">Trnasaction to use while Saving.</param>
        private void SaveInvestmentPattern(int quotationID, DataTable investmentPatternData, IDbTransaction trans)
        {
            // Writes only the rows whose RowStatus asks for it: NewRow and OldRowModified rows go
            // to spInvestmentPatternSave with their InvePattID, RowToDelete rows are deleted by
            // ID, and rows with any other status are left alone. Runs inside the caller's
            // transaction and never commits or rolls back itself.
            DataRow[] rows = null;
            string sqlQuery = "";
            IDbDataParameter[] sqlParam = null;

            try
            {
                // Select() with no filter returns only current rows, so rows removed with
                // DataRow.Delete are not seen; a deletion must be marked in RowStatus instead.
                rows = investmentPatternData.Select();
                sqlQuery = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                           ".spInvestmentPatternSave";

                // The parameters are created once and only their values change from row to row,
                // because each call sends the same five names.
                sqlParam = new IDbDataParameter[5];
                sqlParam[0] = new SqlParameter("@ageFrom", SqlDbType.TinyInt);
                sqlParam[1] = new SqlParameter("@ageTo", SqlDbType.TinyInt);
                sqlParam[2] = new SqlParameter("@riskAppetiteID", SqlDbType.TinyInt);
                sqlParam[3] = new SqlParameter("@quotationID", SqlDbType.Int);
                sqlParam[4] = new SqlParameter("@investmentpatternID", SqlDbType.Int);

                foreach (DataRow row in rows)
                {
                    // Convert.ToByte throws on a DBNull RowStatus, so every row must carry one;
                    // that exception reaches SaveMasterDetail and rolls the save back.
                    if (Convert.ToByte(row["RowStatus"]) == Convert.ToByte(RowStatus.NewRow)
                        || Convert.ToByte(row["RowStatus"]) == Convert.ToByte(RowStatus.OldRowModified))
                    {
                        sqlParam[0].Value = row["AgeFrom"];
                        sqlParam[1].Value = row["AgeTo"];
                        sqlParam[2].Value = row["RiskAppeID"];
                        sqlParam[3].Value = quotationID;
                        sqlParam[4].Value = row["InvePattID"];

                        dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sqlQuery, sqlParam);
                    }
                    else if (Convert.ToByte(row["RowStatus"]) == Convert.ToByte(RowStatus.RowToDelete))
                    {
                        // A marked row with no ID or with ID 0 sends no delete: InvePattID 0 is
                        // skipped, while 27 runs spInvestmentPatternDelete 27.
                        if (row["InvePattID"] != DBNull.Value)
                        {
                            if (Convert.ToInt32(row["InvePattID"]) != 0)
                            {
                                dataLibrary.ExecuteNonQuery(trans, CommandType.Text,
                                                            "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) +
                                                            "." + DBSettings.DBObjectOwner +
                                                            ".spInvestmentPatternDelete " +
                                                            Convert.ToInt32(row["InvePattID"]));
                            }
                        }
                    }
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                sqlParam = null;
            }
        }

        /// <summary>
        /// Saves the Recommended Funds data.
        /// </summary>
        /// <param name="quotationID">Quotation ID.</param>
        /// <param name="recommendedFundData">Recommended Fund Data.</param>
        /// <param name="fundCategory">Fund Category i.e., Equity, Debt, Balanced funds.</param>
        /// <param name="trans">Transaction to use while Saving.</param>
        private void SaveRecommendedFunds(int quotationID, DataTable recommendedFundData, FundCategory fundCategory,
                                          IDbTransaction trans)
        {
            // Replaces all stored funds of one category. The existing rows are read inside the
            // transaction and deleted first, then every row of the incoming table ticked with
            // Select = 1 is inserted, whatever its RowStatus.
            DataRow[] existingRecords = null;
            string sqlQuery = "";
            IDbDataParameter[] sqlParam = null;
            DataTable recordSet = null;

            try
            {
                // Reading with trans keeps this query on the transaction's connection; only the
                // quotation and the category are passed here, as two arguments.
                recordSet =
                    dataLibrary.GetDataTable(trans,
                                             "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." +
                                             DBSettings.DBObjectOwner + ".spRERecommendedFundGet " + quotationID + "," +
                                             Convert.ToInt32(fundCategory));

                // Only rows that have column Select equal to 1 and a non-null QuotID count as
                // stored for this quotation.
                existingRecords = recordSet.Select("Select = 1 AND QuotID  IS Not null");

                foreach (DataRow row in existingRecords)
                {
                    // Rows without a RecoID have nothing to delete and are skipped.
                    if (row["RecoID"] != DBNull.Value)
                    {
                        dataLibrary.ExecuteNonQuery(trans, CommandType.Text,
                                                    "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." +
                                                    DBSettings.DBObjectOwner + ".spRecommendedFundDelete " +
                                                    Convert.ToInt32(row["RecoID"]));
                    }
                }

                sqlQuery = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                           ".spRecommendedFundSave";

                sqlParam = new IDbDataParameter[2];

                // Example: stored funds 101 and 102, incoming rows 102 and 103 both ticked. Both
                // stored rows are deleted by RecoID, then 102 and 103 are inserted, so an
                // unchanged fund is deleted and inserted again.
                foreach (DataRow row in recommendedFundData.Select("Select = 1"))
                {
                    sqlParam[0] = new SqlParameter("@quotationID", SqlDbType.Int);
                    sqlParam[1] = new SqlParameter("@fundID", SqlDbType.Int);

                    sqlParam[0].Value = quotationID;
                    sqlParam[1].Value = row["FundID"];

                    dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sqlQuery, sqlParam);
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                sqlParam = null;
            }
        }


        /// <summary>
        /// Applies the same RowStatus rules as SaveInvestmentPattern to the ObjectiveData rows. New
        /// or modified rows go to spMagiPlanDreamzSaveDeta with their quotDetaID, and marked rows
        /// with a non-zero quotDetaID are removed through spMagicPlanDreamzDelete. Runs inside the
        /// caller's transaction.
        /// </summary>
        private void SaveDreamzDeta(int quotationID, DataTable dreamzDeta, IDbTransaction trans)
        {
            string sqlQuery = "";
            DataRow[] rows = null;
            IDbDataParameter[] sqlParam = null;

            try
            {
                rows = dreamzDeta.Select();
                sqlQuery = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                           ".spMagiPlanDreamzSaveDeta ";

                // The fifteen parameters are built once and their values are overwritten for each
                // row; a column missing from the table makes the DataRow indexer throw
                // ArgumentException at the first row written.
                sqlParam = new IDbDataParameter[15];
                sqlParam[0] = new SqlParameter("@quotDetaID", SqlDbType.Int);
                sqlParam[1] = new SqlParameter("@qQuotID", SqlDbType.Int);
                sqlParam[2] = new SqlParameter("@srno", SqlDbType.Int);
                sqlParam[3] = new SqlParameter("@objeID", SqlDbType.Int);
                sqlParam[4] = new SqlParameter("@yearFrom", SqlDbType.Int);
                sqlParam[5] = new SqlParameter("@yearTo", SqlDbType.Int);
                sqlParam[6] = new SqlParameter("@presValu", SqlDbType.Decimal);
                sqlParam[7] = new SqlParameter("@inflation", SqlDbType.Decimal);
                sqlParam[8] = new SqlParameter("@futuValu", SqlDbType.Decimal);
                sqlParam[9] = new SqlParameter("@annuSIP", SqlDbType.Decimal);
                sqlParam[10] = new SqlParameter("@chilName", SqlDbType.NVarChar, 50);
                sqlParam[11] = new SqlParameter("@chilAge", SqlDbType.Int);
                sqlParam[12] = new SqlParameter("@chilGend", SqlDbType.Char);
                sqlParam[13] = new SqlParameter("@objeYearFrom", SqlDbType.Int);
                sqlParam[14] = new SqlParameter("@objeYearTo", SqlDbType.Int);

                foreach (DataRow row in rows)
                {
                    if (Convert.ToByte(row["RowStatus"]) == Convert.ToByte(RowStatus.NewRow)
                        || Convert.ToByte(row["RowStatus"]) == Convert.ToByte(RowStatus.OldRowModified))
                    {
                        sqlParam[0].Value = row["quotDetaID"];
                        // The quotation ID comes from the header save, not from the row, so
                        // objective rows need no quotation ID of their own.
                        sqlParam[1].Value = quotationID;
                        sqlParam[2].Value = row["srno"];
                        sqlParam[3].Value = row["objeID"];
                        sqlParam[4].Value = row["yearFrom"];
                        sqlParam[5].Value = row["yearTo"];
                        sqlParam[6].Value = row["presValu"];
                        sqlParam[7].Value = row["inflation"];
                        sqlParam[8].Value = row["futuValu"];
                        sqlParam[9].Value = row["annuSIP"];
                        sqlParam[10].Value = row["chilName"];
                        sqlParam[11].Value = row["chilAge"];
                        sqlParam[12].Value = row["chilGend"];
                        sqlParam[13].Value = row["YearFrom"];
                        sqlParam[14].Value = row["YearTo"];


                        dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sqlQuery, sqlParam);
                    }
                    else if (Convert.ToByte(row["RowStatus"]) == Convert.ToByte(RowStatus.RowToDelete))
                    {
                        // Example: a quotDetaID of 0 or DBNull is skipped, while 12 runs
                        // spMagicPlanDreamzDelete 12.
                        if (row["quotDetaID"] != DBNull.Value)
                        {
                            if (Convert.ToInt32(row["quotDetaID"]) != 0)
                            {
                                dataLibrary.ExecuteNonQuery(trans, CommandType.Text,
                                                            "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) +
                                                            "." + DBSettings.DBObjectOwner +
                                                            ".spMagicPlanDreamzDelete " +
                                                            Convert.ToInt32(row["quotDetaID"]));
                            }
                        }
                    }
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                sqlParam = null;
            }
        }


        #endregion

        #region Misc. Methods

        /// <summary>
        /// Deletes Quotation Master and Detail Data from Database.
        /// </summary>
        /// <param name="quotationID">Quotation ID.</param>
        /// <returns>True/False.</returns>
        internal bool DeleteMasterDetail(object quotationID)
        {
            // Deletes through spQuotationDelete in a transaction of its own and returns true once
            // committed; on failure the exception propagates, so the method either returns true or
            // throws.
            bool success = false;
            IDbTransaction trans = null;
            IDbConnection conn = null;
            string sqlQuery = "";

            try
            {
                // The text has no Execute keyword because SQL Server runs a procedure named as the
                // first statement of a batch without one; ToIdLiteral renders 42 as 42.
                sqlQuery = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                           ".spQuotationDelete " + ToIdLiteral(quotationID);

                conn = dataLibrary.GetConnection();
                trans = conn.BeginTransaction();

                dataLibrary.ExecuteNonQuery(trans, CommandType.Text, sqlQuery);

                trans.Commit();
                success = true;
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                // The transaction is disposed whatever the outcome; when an exception skipped
                // Commit, it is disposed without having been committed.
                if (trans != null)
                {
                    trans.Dispose();
                }
            }

            return success;
        }

        /// <summary>
        /// Formats an ID as a numeric literal for use in a command text.
        /// </summary>
        /// <param name="id">ID value.</param>
        /// <returns>Numeric literal, or empty text when no ID is given.</returns>
        private static string ToIdLiteral(object id)
        {
            // Null, DBNull and whitespace-only values are returned as text without conversion,
            // which leaves the command with no argument. Any other value must convert to Int64:
            // 42, " 42 " and 42m all give "42", 4.6 rounds to "5", and "abc" throws
            // FormatException. The invariant culture keeps the output free of group separators.
            if (id == null || id == DBNull.Value || Convert.ToString(id).Trim().Length == 0)
                return Convert.ToString(id);

            return Convert.ToInt64(id).ToString(CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
