/*
 * Reads, saves and deletes lead queries and their criteria, sending every call through the one
 * DataLib passed to the constructor. GetDetailData has two paths. When the parameters carry a
 * LeadQueryID, it returns that query's stored criteria as a table named LeadQueryDeta. Otherwise
 * it reruns the lead generator procedures unless the query is already fired, then returns one page
 * of results. SaveMasterDetail saves the master row and then hands the same transaction to
 * SaveLeadQueryDeta, so master and criteria commit together or roll back together. GetData,
 * GetDetailDataCS and GetScenarioDetail only throw NotSupportedException.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;
using Bralerio.Shared;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.DataAccess.IDAL;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Contains methods to get,save detail data of PreSale-Quotation
    /// </summary>
    public class CommunicationPanel : IMFDEPreSaleDAL
    {
        /// <summary>
        /// Shared by every method: it supplies the database name through DBInUse, the connections
        /// and the command execution.
        /// </summary>
        private DataLib dataLibrary = null;

        /// <summary>
        /// Constructor (public)
        /// </summary>
        /// <param name="dataLib">dataLib</param>
        public CommunicationPanel(DataLib dataLib)
        {
            // Stored without a null check, so a null dataLib only fails later, at the first method
            // that reads dataLibrary.
            dataLibrary = dataLib;
         }

        public System.Data.DataTable GetData() 
        {
            // Callers of this interface member always get NotSupportedException.
            throw new System.NotSupportedException(); 
        }

        /// <summary>
        /// Gets the master data
        /// </summary>
        /// <param name="primaryKey">givenKey</param>
        /// <returns>datarow</returns>

        public System.Data.DataRow GetMasterRow(object primaryKey)
        {
            DataRow dr = null;
            DataTable dt;
            try
            {
                // Convert.ToInt32 runs before the query is sent, so a key that cannot become an
                // integer throws first, and only the integer text is placed in the command.
                dt = dataLibrary.GetDataTable("Execute " + Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + 
                                                Shared.VMGold.DBSettings.DBObjectOwner + 
                                                ".spLeadQueryMastGetRow " + Convert.ToInt32(primaryKey));

                // When the procedure returns several rows, only the first is used.
                if (dt.Rows.Count >= 1)
                {
                    dr = dt.Rows[0];
                }
                else
                {
                    // An empty result yields a new detached row with the table's columns, not
                    // null, so callers always have a row to fill for a new query.
                    dr = dt.NewRow();
                }
            }
            catch (SqlException)
            {
                // Every catch rethrows with the original stack and adds no handling.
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

        /// <summary>
        /// Gets the detail data
        /// </summary>
        /// <param name="primaryKey">givenKey</param>
        /// <returns>DataSet</returns>
        public System.Data.DataSet GetDetailData(object primaryKey, int scenID)
        {
            DBParameters param = null;
            DataSet ds = null;
            IDbDataParameter[] parameters;
            int isGroupHead = 0;
            string sSPName = "";
            string sWhereClauSimple = string.Empty;
            string sWhereClauMed = string.Empty;
            string sWhereClauComp = string.Empty;
            string sQueryID = string.Empty;
            bool isFired = false;
            bool isLeadQueryIDExists = false;//LeadQueryID  Coming when query modified.
            bool isFamiLevel = false;
            DataTable dtDetail = null;
            int prodID = 0;
            string sPoliDate = string.Empty;

            try
            {
                // The scenario id is reused as the group-head value. It is sent as Int to the
                // low-level procedure and as Bit to the medium and complex ones.
                isGroupHead = scenID;
                // primaryKey must be a DBParameters; any other type throws InvalidCastException
                // here.
                param = (DBParameters)primaryKey;
                // Any exception raised while looking up LeadQueryID is swallowed, so a failed
                // lookup is treated like a null value and the new-query path runs.
                try
                {
                    if (param.Item("LeadQueryID").Value != null)
                    {
                        isLeadQueryIDExists = true;
                    }
                }
                catch { }
                if (isLeadQueryIDExists)// Modifying existing query. Get data and return;
                {
                    // The value is converted through a string, so 12 and "12" both work;
                    // non-numeric text throws FormatException at the call below.
                    sQueryID = Convert.ToString(param.Item("LeadQueryID").Value);

                    ds = new DataSet();
                    dtDetail = dataLibrary.GetDataTable("Execute " + Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + 
                        "." + Shared.VMGold.DBSettings.DBObjectOwner + ".[spLeadQueryDetaGet] " + Convert.ToInt32(sQueryID));

                    // SaveMasterDetail reads this table back by the same name, LeadQueryDeta, so
                    // the two names must match.
                    dtDetail.TableName = "LeadQueryDeta";
                    ds.Tables.Add(dtDetail);
                        
                }
                else //New query. Save LG data if not yet fired and return it
                {
                    // QueryID, ProdID, PoliDate and the three where clauses are all read before
                    // the fired check, so they must be present even when no procedure uses them.
                    sQueryID = Convert.ToString(param.Item("QueryID").Value);
                    prodID = Convert.ToInt32(param.Item("ProdID").Value);
                    sPoliDate = Convert.ToString(param.Item("PoliDate").Value);
                    
                    sWhereClauSimple = Convert.ToString(param.Item("SimpleQuery").Value);
                    sWhereClauMed = Convert.ToString(param.Item("MediumQuery").Value);
                    sWhereClauComp = Convert.ToString(param.Item("ComplexQuery").Value);
                    // The flags go through ToInt32 before ToBoolean: 1 or "1" gives true and 0
                    // gives false, a null value gives 0 and so false, and text such as "true"
                    // throws FormatException.
                    isFired = Convert.ToBoolean(Convert.ToInt32(param.Item("QueryFire").Value));
                    isFamiLevel = Convert.ToBoolean(Convert.ToInt32(param.Item("IsFamiLevel").Value));

                    // For a query not yet fired, earlier lead generator data for the QueryID is
                    // deleted first. Then the simple level runs, and the medium and complex levels
                    // run only when their clauses are given.
                    if (!isFired)
                    {
                        //Delete possible low level result
                        sSPName = Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Shared.VMGold.DBSettings.DBObjectOwner + ".[spDeleteLeadGeneratorData]";
                        // These calls use no transaction, so if a later level fails, the delete
                        // and any earlier level stay applied.
                        parameters = new IDbDataParameter[1];
                        parameters[0] = new SqlParameter("@QueryID", SqlDbType.Int);
                        parameters[0].Value = Convert.ToInt32(sQueryID);
                        dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, sSPName, parameters);
                        
                        //Simple Query
                        sSPName = Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Shared.VMGold.DBSettings.DBObjectOwner + ".[spSetLeadGeneLowLevelQuery]";
                        // The simple level always runs, even with an empty where clause.
                        parameters = new IDbDataParameter[5];
                        parameters[0] = new SqlParameter("@IsGroupHead", SqlDbType.Int);
                        parameters[0].Value = isGroupHead;

                        parameters[1] = new SqlParameter("@QueryID", SqlDbType.Int);
                        parameters[1].Value = Convert.ToInt32(sQueryID);

                        parameters[2] = new SqlParameter("@ProdID", SqlDbType.Int);
                        parameters[2].Value = prodID;

                        // PoliDate is passed on as the text read, up to 20 characters, without
                        // being parsed as a date.
                        parameters[3] = new SqlParameter("@PoliDate", SqlDbType.VarChar, 20);
                        parameters[3].Value = sPoliDate;

                        // Size -1 sends the clause as varchar(max), so long where clauses are not
                        // cut to a fixed length.
                        parameters[4] = new SqlParameter("@WhereCondi", SqlDbType.VarChar, -1);
                        parameters[4].Value = sWhereClauSimple;

                        dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, sSPName, parameters);
                        //Medium Query
                        if (!string.IsNullOrWhiteSpace(sWhereClauMed))
                        {
                            sSPName = Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Shared.VMGold.DBSettings.DBObjectOwner + ".[spSetLeadGeneMediLevelQuery]";
                            parameters = new IDbDataParameter[4];
                            parameters[0] = new SqlParameter("@IsGroupHead", SqlDbType.Bit);
                            parameters[0].Value = isGroupHead;

                            parameters[1] = new SqlParameter("@QueryID", SqlDbType.Int);
                            parameters[1].Value = Convert.ToInt32(sQueryID);

                            parameters[2] = new SqlParameter("@IsFamiLeve", SqlDbType.Bit);
                            parameters[2].Value = isFamiLevel;

                            parameters[3] = new SqlParameter("@WhereCondi", SqlDbType.VarChar, -1);
                            parameters[3].Value = sWhereClauMed;

                            dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, sSPName, parameters);
                        }

                        //Complex Query
                        if (!string.IsNullOrWhiteSpace(sWhereClauComp))
                        {
                            sSPName = Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Shared.VMGold.DBSettings.DBObjectOwner + ".[spSetLeadGeneCompLevelQuery]";
                            parameters = new IDbDataParameter[3];
                            parameters[0] = new SqlParameter("@IsGroupHead", SqlDbType.Bit);
                            parameters[0].Value = isGroupHead;

                            parameters[1] = new SqlParameter("@QueryID", SqlDbType.Int);
                            parameters[1].Value = Convert.ToInt32(sQueryID);

                            parameters[2] = new SqlParameter("@WhereCondi", SqlDbType.VarChar, -1);
                            parameters[2].Value = sWhereClauComp;

                            dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, sSPName, parameters);
                        }
                    }
                    // The paged result runs whether or not the query was fired, so a fired query
                    // just returns its stored results.
                    sSPName = Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Shared.VMGold.DBSettings.DBObjectOwner + ".[spCommunicationPanel_getdata]";
                    parameters = new IDbDataParameter[5];

                    parameters[0] = new SqlParameter("@QueryID", SqlDbType.Int);
                    parameters[0].Value = Convert.ToInt32(sQueryID);

                    parameters[1] = new SqlParameter("@pageSize", SqlDbType.Int);
                    // pageSize, currentPage and UserID are passed as the raw objects from the
                    // parameter set; only filterClause is turned into a string, of up to 4000
                    // characters.
                    parameters[1].Value = param.Item("pageSize").Value;

                    parameters[2] = new SqlParameter("@currentPage", SqlDbType.Int);
                    parameters[2].Value = param.Item("currentPage").Value;

                    parameters[3] = new SqlParameter("@filterClause", SqlDbType.VarChar, 4000);
                    parameters[3].Value = Convert.ToString(param.Item("filterClause").Value);

                    parameters[4] = new SqlParameter("@UserID", SqlDbType.Int);
                    parameters[4].Value = param.Item("UserID").Value;



                    // The dataset and its table names are whatever the procedure returns. Unlike
                    // the other branch, there is no LeadQueryDeta table here.
                    ds = dataLibrary.ExecuteDataset(CommandType.StoredProcedure,sSPName, parameters);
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
        /// Not supported, like GetScenarioDetail below.
        /// </summary>
        public System.Data.DataSet GetDetailDataCS(object primaryKey, int scenID)
        {
            throw new System.NotSupportedException();
        }

        public System.Data.DataTable GetScenarioDetail(int scenID)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Deletes Master detail
        /// </summary>
        /// <param name="primaryKey">givenKey</param>
        /// <returns>indicates whether delete successful</returns>
        public bool DeleteMasterDetail(object primaryKey)
        {
            bool del = false;
            IDbTransaction sqlTrans = null;
            IDbConnection sqlConn = null;
            string sql = "";
            try
            {
                // The procedure name comes first in the batch, so SQL Server runs it as a call
                // without an Execute keyword. The key is converted to an integer before the
                // command is built.
                sql = Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Shared.VMGold.DBSettings.DBObjectOwner + ".spLeadDetaDelete " + Convert.ToInt32(primaryKey);
                sqlConn = dataLibrary.GetConnection();
                // The delete runs inside its own transaction on the connection returned by the
                // library.
                sqlTrans = sqlConn.BeginTransaction();
                dataLibrary.ExecuteNonQuery(sqlTrans, CommandType.Text,sql);
                
                sqlTrans.Commit();
                // This is set only after the commit, and every failure rethrows, so a call that
                // returns always returns true.
                del = true;
            }
            catch (SqlException)
            {
                // sqlTrans is still null if the failure came before BeginTransaction, for example
                // a key that cannot be converted; then there is nothing to roll back.
                if (sqlTrans != null)
                {
                    sqlTrans.Rollback();
                }
                throw;
            }
            catch (OleDbException)
            {
                if (sqlTrans != null)
                {
                    sqlTrans.Rollback();
                }
                throw;
            }
            catch
            {
                if (sqlTrans != null)
                {
                    sqlTrans.Rollback();
                }
                throw;
            }
            return del;
        }

        /// <summary>
        /// Save the master detail
        /// </summary>
        /// <param name="lgRow">master detail</param>
        /// <param name="lgDetailData">detailsdata</param>
        /// <returns>the saved lead query id</returns>
        public int SaveMasterDetail(DataRow lgRow, DataSet lgDetailData)
        {
            IDbTransaction sqlTrans = null;
            IDbConnection sqlConn = null;
            int queryID = 0;
            IDbDataParameter[] param = null;
            string sql = "";
            DataTable dtDetail = null;
            try
            {
                
                sql = Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Shared.VMGold.DBSettings.DBObjectOwner + ".[spLeadQuerySave]";
                // If no table has this name, dtDetail is null. SaveLeadQueryDeta then throws after
                // the master is saved, and the rollback below undoes that save.
                dtDetail = lgDetailData.Tables["LeadQueryDeta"];

                //Master
                param = new IDbDataParameter[5];

                if (Convert.IsDBNull(lgRow["LeadQueryID"]) == true)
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

                // InputOutput sends the current LeadQueryID, which is DBNull for a new query, and
                // reads back the id that the procedure leaves in the parameter.
                param[4] = new SqlParameter("@leadQueryID", SqlDbType.Int);
                param[4].Direction = ParameterDirection.InputOutput;
                param[4].Value = lgRow["LeadQueryID"];


                sqlConn = dataLibrary.GetConnection();
                sqlTrans = sqlConn.BeginTransaction();


                dataLibrary.ExecuteNonQuery(sqlTrans, CommandType.StoredProcedure, sql, param);
                
                // The id comes from the output value, not the row. For a new query the procedure
                // might return 57, and the criteria below are then saved under 57. A DBNull output
                // makes Convert.ToInt32 throw InvalidCastException, and the transaction rolls
                // back.
                queryID = Convert.ToInt32(param[4].Value);
                //Detail
                this.SaveLeadQueryDeta(queryID, dtDetail, sqlTrans);

                sqlTrans.Commit();

                // The return inside try still runs finally; the commit has already happened by
                // then.
                return queryID;
            }
            catch (SqlException)
            {
                if (sqlTrans != null)
                {
                    // Same rollback-then-rethrow pattern as DeleteMasterDetail: a null transaction
                    // means BeginTransaction was never reached.
                    sqlTrans.Rollback();
                }
                throw;
            }
            catch (OleDbException)
            {
                if (sqlTrans != null)
                {
                    sqlTrans.Rollback();
                }
                throw;
            }
            catch
            {
                if (sqlTrans != null)
                {
                    sqlTrans.Rollback();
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
            string sql = "";
            object objectChk = null;
            bool status = false;

            try
            {
                // Single quotes are doubled, so O'Neil becomes O''Neil, and a null number is
                // searched as empty text. The quotID filter excludes the query's own row, so
                // re-saving an existing query does not count as its own duplicate.
                sql = "SELECT QueryRefNo FROM " + Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) +
                        "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + 
                        ".UMLeadQueryMast WHERE QueryRefNo='" +
                        (quotNumb ?? string.Empty).Replace("'", "''") + "' AND LeadQueryID <> " + quotID;
                objectChk = this.dataLibrary.ExecuteScalar(CommandType.Text, sql);

                // Any non-null scalar means another query already holds this reference number.
                if (objectChk != null)
                {
                    status = true;
                }
                else
                {
                    status = false;
                }

            }
            catch
            {
                throw;
            }
            finally
            {
                sql = "";
            }
            return status;
        }
        /// <summary>
        /// Save the detail data 
        /// </summary>
        /// <param name="leadQueryID">leadQueryID</param>
        /// <param name="leadQueryData">leadQueryData</param>
        /// <param name="trans">trans</param>
        private void SaveLeadQueryDeta(int leadQueryID, DataTable leadQueryData, IDbTransaction trans)
        {
            DataRow[] rows = null;
            string sp = "";
            IDbDataParameter[] parameters=null;
            try
            {
                // Every stored criterion for the query is deleted first, inside the caller's
                // transaction, so the rows below fully replace the old set.
                dataLibrary.ExecuteNonQuery(trans, CommandType.Text, "Execute " +
                Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse)
                + "." + Shared.VMGold.DBSettings.DBObjectOwner +
                ".[spLeadQueryDelete] " + leadQueryID);
                // Select() with no filter skips rows whose DataRowState is Deleted; the separate
                // RowStatus column is checked below.
                rows = leadQueryData.Select();
                //Save detail
                sp = Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Shared.VMGold.DBSettings.DBObjectOwner + ".[spLeadQueryDetaSave]";

                // The seven parameters are created once and reused; each row only overwrites their
                // values before its call.
                parameters = new IDbDataParameter[7];

                parameters[0] = new SqlParameter("@LeadQueryID", SqlDbType.Int); ;
                parameters[1] = new SqlParameter("@SectionID", SqlDbType.Int); 
                parameters[2] = new SqlParameter("@CriteriaID", SqlDbType.Int); 
                parameters[3] = new SqlParameter("@IsFamiLeve", SqlDbType.Bit); 
                parameters[4] = new SqlParameter("@CritVal1", SqlDbType.VarChar, 50); 
                parameters[5] = new SqlParameter("@CritVal2", SqlDbType.VarChar, 50); 
                parameters[6] = new SqlParameter("@LeadQueryDetaID", SqlDbType.Int);

                // Every criterion of the query was cleared above, so a row marked deleted is simply
                // not written again.
                foreach (DataRow dr in rows)
                {
                    // A DBNull RowStatus makes Convert.ToByte throw InvalidCastException, and the
                    // caller then rolls back the whole save.
                    if (Convert.ToByte(dr["RowStatus"]) != Convert.ToByte(RowStatus.DELETED))
                    {
                        // The id from the master save is used instead of any id on the row, so
                        // criteria of a new query attach to the newly created master.
                        parameters[0].Value = leadQueryID;
                        parameters[1].Value = dr["SectionID"];
                        parameters[2].Value = dr["CriteriaID"];
                        parameters[3].Value = dr["IsFamiLeve"];
                        parameters[4].Value = dr["CritVal1"];
                        parameters[5].Value = dr["CritVal2"];
                        parameters[6].Value = dr["LeadQueryDetaID"];


                        dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sp, parameters);

                    }
                }
            }
            catch (SqlException)
            {
                // No rollback here: the caller owns the transaction and rolls it back when this
                // exception reaches it.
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
                parameters = null;
            }
        }
    }
}
