/*
 * Stores and runs lead queries, each kept as a master row plus LeadQueryDeta criteria rows,
 * through stored procedures run by a DataLib. Saving writes the master, reads its id back from an
 * output parameter and then rewrites every criterion under that id in one transaction.
 * GetDetailData has two modes, chosen by the parameter bag. With a LeadQueryID it returns the
 * saved criteria. Otherwise it may first rebuild the query's results from the simple, medium and
 * complex where conditions, and it then returns one page of them. IsDupQuotation checks a
 * reference number against other queries.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// This class is used to access lead generator query data. It implements IMFDEPreSaleDAL
    /// </summary>
    public partial class LeadGenerator : IDAL.VMGold.MF.IMFDEPreSaleDAL
    {
        /// <summary>
        /// Held for the object's lifetime and used by every call; each procedure name is prefixed
        /// with the database selected by its DBInUse.
        /// </summary>
        private DataLib dataLibrary = null;

        /// <summary>
        /// Constructor accepts data library object
        /// </summary>
        /// <param name="dataLib">Type : DataLib. Data library object that has an open connection. Object of DataLib contains a UniversalDataLibrary Object which contains an open Connection Object.</param>
        public LeadGenerator(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public DataRow GetMasterRow(object primaryKey)
        {
            DataRow dr = null;
            DataTable dt = null;

            try
            {
                // The key is converted to Int32 before the batch text is built, so a non-numeric
                // key throws before any query runs.
                dt = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "."
                    + DBSettings.DBObjectOwner
                    + ".spLeadQueryMastGetRow " + Convert.ToInt32(primaryKey));
                // When no master row exists, a new detached row with the result's columns is
                // returned. Callers get an empty record to fill in instead of null.
                dr = dt.Rows.Count >= 1 ? dt.Rows[0] : dt.NewRow();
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
            return dr;
        }

        public DataSet GetDetailData(object primaryKey, int scenID)
        {
            DBParameters objParameters = null;
            DataSet ds = null;
            IDbDataParameter[] objParam = null;
            int isGroupHeadChk = 0;

            string commandText = "";
            string whereConditionS = string.Empty;
            string whereConditionM = string.Empty;
            string whereConditionC = string.Empty;
            string leadQueryID = string.Empty;            

            bool isFired = false;
            bool isLead = false;

            bool isFamiLevel = false;

            DataTable dt = null;
            int prodID=0;
            string polDate = string.Empty;

            try
            {
                // scenID is reused as the IsGroupHead value of the build procedures. primaryKey
                // must be a DBParameters bag, or the cast throws InvalidCastException.
                isGroupHeadChk = scenID;
                objParameters = (DBParameters)primaryKey;
                // Any exception from this lookup is swallowed. A bag without a LeadQueryID item,
                // or with a null value in it, therefore falls through to run mode.
                try
                {
                    if (objParameters.Item("LeadQueryID").Value != null)
                    {
                        isLead = true;
                    }
                }
                catch
                {
                }

                if (isLead)
                {

                    leadQueryID = Convert.ToString(objParameters.Item("LeadQueryID").Value);


                    // Load mode returns the saved criteria in a new DataSet holding one table
                    // named LeadQueryDeta, the same table name that SaveMasterDetail reads.
                    ds = new DataSet();
                    dt = dataLibrary.GetDataTable("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "."
                    + DBSettings.DBObjectOwner + ".[spLeadQueryDetaGet] " + Convert.ToInt32(leadQueryID) + "");
                    dt.TableName = "LeadQueryDeta";
                    ds.Tables.Add(dt);
                }
                else
                {

                    // Run mode reads every item below. Only the LeadQueryID lookup above is
                    // wrapped in its own catch, so a failure here propagates to the caller.
                    leadQueryID = Convert.ToString(objParameters.Item("QueryID").Value);
                    prodID = Convert.ToInt32(objParameters.Item("ProdID").Value);
                    polDate = Convert.ToString(objParameters.Item("PoliDate").Value);
                    
                    whereConditionS = Convert.ToString(objParameters.Item("SimpleQuery").Value);
                    whereConditionM = Convert.ToString(objParameters.Item("MediumQuery").Value);
                    whereConditionC = Convert.ToString(objParameters.Item("ComplexQuery").Value);
                    // Flags arrive as integers: a QueryFire of 1 or "1" becomes true and 0 becomes
                    // false, while text such as "true" fails in Convert.ToInt32.
                    isFired = Convert.ToBoolean(Convert.ToInt32(objParameters.Item("QueryFire").Value));

                    isFamiLevel = Convert.ToBoolean(Convert.ToInt32(objParameters.Item("IsFamiLevel").Value));

                    // A query not yet fired is rebuilt. Its stored data is deleted first so the
                    // level procedures do not add to an earlier run, and then the levels run in
                    // order. None of these calls passes a transaction.
                    if (!isFired)
                    {

                        // first time query run so lets clear the value of this query_id in respective query tables                    
                        commandText = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".[spDeleteLeadGeneratorData]";
                        objParam = new IDbDataParameter[1];
                        objParam[0] = new SqlParameter("@QueryID", SqlDbType.Int);
                        objParam[0].Value = Convert.ToInt32(leadQueryID);
                        dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, commandText, objParam);

                        commandText = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".[spSetLeadGeneLowLevelQuery]";
                        objParam = new IDbDataParameter[5];
                        objParam[0] = new SqlParameter("@IsGroupHead", SqlDbType.Int);
                        objParam[0].Value = isGroupHeadChk;
                        objParam[1] = new SqlParameter("@QueryID", SqlDbType.Int);
                        objParam[1].Value = Convert.ToInt32(leadQueryID);
                        objParam[2] = new SqlParameter("@ProdID", SqlDbType.Int);
                        objParam[2].Value = prodID;
                        objParam[3] = new SqlParameter("@PoliDate", SqlDbType.VarChar, 20);
                        objParam[3].Value = polDate;
                        // Size -1 maps the where condition to varchar(max). The simple level runs
                        // every time the query is rebuilt, even when its condition is empty.
                        objParam[4] = new SqlParameter("@WhereCondi", SqlDbType.VarChar, -1);
                        objParam[4].Value = whereConditionS;

                        dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, commandText, objParam);
                       
                        

                        // The medium and complex levels run only when their condition has
                        // non-whitespace text. For example, a blank MediumQuery with a filled
                        // ComplexQuery goes straight to the complex procedure.
                        if (!string.IsNullOrWhiteSpace(whereConditionM))
                        {

                            commandText = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".[spSetLeadGeneMediLevelQuery]";
                            objParam = new IDbDataParameter[4];
                            objParam[0] = new SqlParameter("@IsGroupHead", SqlDbType.Bit);
                            objParam[0].Value = isGroupHeadChk;
                            objParam[1] = new SqlParameter("@QueryID", SqlDbType.Int);
                            objParam[1].Value = Convert.ToInt32(leadQueryID);
                            objParam[2] = new SqlParameter("@IsFamiLeve", SqlDbType.Bit);
                            objParam[2].Value = isFamiLevel;
                            objParam[3] = new SqlParameter("@WhereCondi", SqlDbType.VarChar, -1);
                            objParam[3].Value = whereConditionM;

                            dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, commandText, objParam);
                        }

                        if (!string.IsNullOrWhiteSpace(whereConditionC))
                        {
                            commandText = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".[spSetLeadGeneCompLevelQuery]";
                            objParam = new IDbDataParameter[3];
                            objParam[0] = new SqlParameter("@IsGroupHead", SqlDbType.Bit);
                            objParam[0].Value = isGroupHeadChk;
                            objParam[1] = new SqlParameter("@QueryID", SqlDbType.Int);
                            objParam[1].Value = Convert.ToInt32(leadQueryID);
                            objParam[2] = new SqlParameter("@WhereCondi", SqlDbType.VarChar, -1);
                            objParam[2].Value = whereConditionC;

                            dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, commandText, objParam);
                        }
                    }

                    // Runs whether or not the query was fired. A fired query skips the rebuild
                    // above, so moving from currentPage 1 to 2 with pageSize 50 re-runs only this
                    // view procedure.
                    commandText = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".[spLeadGeneViewQueryData]";
                    objParam = new IDbDataParameter[3];
                    objParam[0] = new SqlParameter("@QueryID", SqlDbType.Int);
                    objParam[0].Value = Convert.ToInt32(leadQueryID);
                    objParam[1] = new SqlParameter("@pageSize", SqlDbType.Int);
                    objParam[1].Value = objParameters.Item("pageSize").Value;
                    objParam[2] = new SqlParameter("@currentPage", SqlDbType.Int);
                    objParam[2].Value = objParameters.Item("currentPage").Value;
                    ds = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, commandText, objParam);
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

            return ds;

        }

        /// <summary>
        /// The delete runs inside its own transaction. success becomes true only after Commit, and
        /// any failure is rolled back and rethrown, so the method either returns true or throws.
        /// </summary>
        public bool DeleteMasterDetail(object primaryKey)
        {
            bool success = false;
            IDbTransaction trans = null;
            IDbConnection conn = null;

            string commandText="";
            try
            {
                commandText = DBSettings.AppDBName(dataLibrary.DBInUse) + "."
                + DBSettings.DBObjectOwner
                + ".spLeadDetaDelete " + Convert.ToInt32(primaryKey);


                conn = dataLibrary.GetConnection();
                trans = conn.BeginTransaction();

                dataLibrary.ExecuteNonQuery(trans, CommandType.Text, commandText);


                trans.Commit();
                success = true;
                
            }
            catch (SqlException)
            {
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

            return success;
        }

        public int SaveMasterDetail(DataRow lgRow, DataSet lgDetailData)
        {
            IDbTransaction trans = null;
            IDbConnection conn = null;
            int queryID = 0;
            IDbDataParameter[] param = null;
            string commandText ="";
            DataTable dt = null;
            try
            {
                
                commandText = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".[spLeadQuerySave]";
                // A missing LeadQueryDeta table gives null here. The failure then surfaces in
                // SaveLeadQueryDeta after the master save, and the whole transaction is rolled
                // back.
                dt = lgDetailData.Tables["LeadQueryDeta"];

                param = new IDbDataParameter[5];

                if (lgRow["LeadQueryID"] == DBNull.Value)
                {
                    queryID = 0;
                }
                else
                {
                    queryID = Convert.ToInt32(lgRow["LeadQueryID"]);
                }
                param[0] = new SqlParameter("@queryRefNo", SqlDbType.VarChar, 8);
                param[0].Value = lgRow["QueryRefNo"];

                param[1] = new SqlParameter("@queryDate", SqlDbType.DateTime);
                param[1].Value = lgRow["QueryDate"];

                param[2] = new SqlParameter("@queryNotes", SqlDbType.VarChar, 1000);
                param[2].Value = lgRow["QueryNotes"];

                param[3] = new SqlParameter("@userID", SqlDbType.Int);
                param[3].Value = lgRow["ModiBy"];

                // Sent as InputOutput: DBNull for a new query or the current id for an edit. The
                // value the procedure leaves in it becomes the id used for the criteria and the
                // return value.
                param[4] = new SqlParameter("@leadQueryID", SqlDbType.Int);
                param[4].Direction = ParameterDirection.InputOutput;
                param[4].Value = lgRow["LeadQueryID"];

                conn = dataLibrary.GetConnection();
                // The transaction begins only after all parameters are built, so errors in reading
                // lgRow happen before anything is opened.
                trans = conn.BeginTransaction();

              
                    dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, commandText, param);
                    // Read after execution. A DBNull output throws InvalidCastException here, and
                    // the catch rolls back the master save.
                    queryID = Convert.ToInt32(param[4].Value);
                    SaveLeadQueryDeta(queryID, dt, trans);
               
                    trans.Commit();

                return queryID;
                
            }
            catch (SqlException)
            {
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

                param = null;
            }
        }

        public bool IsDupQuotation(string quotNumb, int quotID)
        {
            string commandText = "";
            object obj = null;
            bool isDuplicate = false;
            IDbDataParameter[] param = null;
            try
            {
                // The current record's id is excluded so that an edited query does not match
                // itself. For example, quotNumb "Q1" with quotID 7 matches only Q1 rows whose
                // LeadQueryID is not 7.
                commandText = "SELECT QueryRefNo FROM "
                    + DBSettings.AppDBName(dataLibrary.DBInUse) + "."
                    + DBSettings.DBObjectOwner
                    + ".UMLeadQueryMast WHERE QueryRefNo=@QueryRefNo AND LeadQueryID <> " + quotID + "";

                param = new IDbDataParameter[1];
                param[0] = new SqlParameter("@QueryRefNo", SqlDbType.VarChar);
                // A null reference number is sent as an empty string, so the check still runs and
                // matches only other queries stored with an empty reference.
                param[0].Value = quotNumb ?? string.Empty;

                obj = dataLibrary.ExecuteScalar(CommandType.Text, commandText, param);

                // Any non-null scalar counts as a duplicate; only whether a row came back matters,
                // not its value.
                if (obj != null)
                {
                    isDuplicate = true;
                }
                else
                {
                    isDuplicate = false;
                }

            }
            catch
            {
                throw;
            }
            finally
            {
                commandText = "";
            }
            return isDuplicate;
        }

        #region private methods
        private void SaveLeadQueryDeta(int leadQueryID, DataTable leadQueryData, IDbTransaction trans)
        {
            DataRow[] drs = null;
            string spName = "";
            IDbDataParameter[] param = null;
            try
            {
                // Clears every stored criterion of the query before the inserts. Because this runs
                // in the caller's transaction, a later failed insert rolls back this delete too.
                dataLibrary.ExecuteNonQuery(trans, CommandType.Text, "Execute "
                    + DBSettings.AppDBName(dataLibrary.DBInUse)
                    + "." + DBSettings.DBObjectOwner
                    + ".[spLeadQueryDelete] " + leadQueryID + "");

                // Select with no filter returns the table's current rows. Rows whose RowState is
                // Deleted are left out, which is separate from the RowStatus column checked below.
                drs = leadQueryData.Select();

                spName = DBSettings.AppDBName(dataLibrary.DBInUse)
                    + "." + DBSettings.DBObjectOwner
                    + ".[spLeadQueryDetaSave]";

                // The seven parameters are created once, and every value is overwritten for each
                // row written. leadQueryID comes from the argument, so criteria of a new query get
                // the id just returned by the master save.
                param = new IDbDataParameter[7];
                param[0] = new SqlParameter("@LeadQueryID", SqlDbType.Int);
                param[1] = new SqlParameter("@SectionID", SqlDbType.Int);
                param[2] = new SqlParameter("@CriteriaID", SqlDbType.Int);
                param[3] = new SqlParameter("@IsFamiLeve", SqlDbType.Bit);
                param[4] = new SqlParameter("@CritVal1", SqlDbType.VarChar, 50);
                param[5] = new SqlParameter("@CritVal2", SqlDbType.VarChar, 50);
                param[6] = new SqlParameter("@LeadQueryDetaID", SqlDbType.Int);

                // Every criterion of the query was cleared above, so a row marked deleted is simply
                // not written again.
                foreach (DataRow dr in drs)
                {
                    // Both sides are converted to byte, so the RowStatus column has to hold a
                    // value convertible to byte; DBNull there throws and the caller's transaction
                    // is rolled back.
                    if (Convert.ToByte(dr["RowStatus"]) != Convert.ToByte(RowStatus.DeletedRow))
                    {
                        param[0].Value = leadQueryID;
                        param[1].Value = dr["SectionID"];
                        param[2].Value = dr["CriteriaID"];
                        param[3].Value = dr["IsFamiLeve"];
                        param[4].Value = dr["CritVal1"];
                        param[5].Value = dr["CritVal2"];
                        param[6].Value = dr["LeadQueryDetaID"];


                        dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, spName, param);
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
                param = null;
            }
        }
        #endregion
    }
}
