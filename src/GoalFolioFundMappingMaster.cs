/*
 * Saves and loads the mapping of a goal plan to investment folios through stored procedures run by
 * a DataLib. GoalFolioFundMappingMaster is the public entry point: each call builds a fresh helper
 * over the same DataLib, passes its arguments on and returns the helper's result unchanged.
 * GoalFolioFundMapping does the database work. Its save path updates the plan master, clears the
 * plan's old mappings and inserts the new ones inside one transaction, in that order. Its read
 * path runs without a transaction and names the returned tables so callers can look them up by
 * name.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// This class is used to access goal folio fund mapping data. It implements IMFGoalDetailsDAL and IMFDEPreSaleDAL
    /// </summary>
    public partial class GoalFolioFundMappingMaster : IDAL.VMGold.MF.IMFGoalDetailsDAL, IDAL.VMGold.MF.IMFDEPreSaleDAL
    {
        /// <summary>
        /// Set once in the constructor and shared by every call on this object; each helper below
        /// is built over it, so all work runs through the same data library.
        /// </summary>
        private DataLib dataLibrary = null;

        /// <summary>
        /// Constructor accepts data library object
        /// </summary>
        /// <param name="dataLib">Type : DataLib. Data library object that has an open connection. Object of DataLib contains a UniversalDataLibrary Object which contains an open Connection Object.</param>
        public GoalFolioFundMappingMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #region IMFGoalDetailsDAL Members

        /// <summary>
        /// Delegates to GoalFolioFundMapping.GetDetailData, so quotationID is treated as a plan id
        /// and must convert to Int32; the result carries the four tables named there.
        /// </summary>
        public DataSet GetDetailData(object quotationID, int scenID)
        {
            GoalFolioFundMapping objGoalFolioFundMapping=null;
            try
            {
                objGoalFolioFundMapping = new GoalFolioFundMapping(dataLibrary);
                return objGoalFolioFundMapping.GetDetailData(quotationID, scenID);
            }
            catch
            {
                throw;
            }
            finally
            {
                objGoalFolioFundMapping = null;
            }
        }

        /// <summary>
        /// Passes the row and detail data straight to a new GoalBasePlanning and returns its
        /// integer result; any exception is rethrown unchanged.
        /// </summary>
        public int SaveUltraTarangPlanMast(DataRow quotationRow, DataSet quotationDetailData)
        {
            GoalBasePlanning objGoalBasePlanning = null;
            try
            {
                objGoalBasePlanning = new GoalBasePlanning(dataLibrary);

                return objGoalBasePlanning.SaveUltraTarangPlanMast(quotationRow, quotationDetailData);
            }
            catch
            {
                throw;
            }
            finally
            {
                objGoalBasePlanning = null;
            }
        }
        /// <summary>
        /// Same delegation pattern as the save above: a new GoalBasePlanning over the shared data
        /// library does the read.
        /// </summary>
        public DataSet GetUltraDetailData(object quotationID)
        {
            GoalBasePlanning objGoalBasePlanning = null;
            try
            {
                objGoalBasePlanning = new GoalBasePlanning(dataLibrary);

                return objGoalBasePlanning.GetUltraDetailData(quotationID);
            }
            catch
            {
                throw;
            }
            finally
            {
                objGoalBasePlanning = null;
            }
        }

        

        #endregion

        #region IMFDEPreSaleDAL Members

        public DataSet GetDetailDataCS(object quotationID, int scenID)
        {
            GoalBasePlanning objGoalBasePlanning = null;
            try
            {
                objGoalBasePlanning = new GoalBasePlanning(dataLibrary);
                return objGoalBasePlanning.GetDetailDataCS(quotationID,scenID);
            }
            catch
            {
                throw;
            }
            finally
            {
                objGoalBasePlanning = null;
            }
        }

        /// <summary>
        /// Routes to the transactional save in GoalFolioFundMapping. The value returned is the
        /// PlanID already held in quotationRow, not a newly generated key.
        /// </summary>
        public int SaveMasterDetail(DataRow quotationRow, DataSet quotationDetailData)
        {
            GoalFolioFundMapping objGoalFolioFundMapping = null;
            try
            {
                objGoalFolioFundMapping = new GoalFolioFundMapping(dataLibrary);
                return objGoalFolioFundMapping.SaveMasterDetail(quotationRow, quotationDetailData);
            }
            catch
            {
                throw;
            }
            finally
            {
                objGoalFolioFundMapping = null;
            }

        }

        #endregion
        #region IMFDEPreSaleDAL Members


        /// <summary>
        /// Forwards the member id and risk id to GoalBasePlanning without checking either value
        /// here.
        /// </summary>
        public int SaveUserRiskProfileDetail(object MembID, int RiskID)
        {
            GoalBasePlanning objGoalBasePlanning = null;
            try
            {
                objGoalBasePlanning = new GoalBasePlanning(dataLibrary);
                return objGoalBasePlanning.SaveUserRiskProfileDetail(MembID, RiskID);
            }
            catch
            {
                throw;
            }
            finally
            {
                objGoalBasePlanning = null;
            }
        }

        #endregion
    }

    /// <summary>
    /// This class is mainly used to hit the db for all goal folio fund mapping activities.
    /// </summary>
    partial class GoalFolioFundMapping
    {
        /// <summary>
        /// Every procedure call in this class goes through this object, including the connection on
        /// which the save path opens its transaction.
        /// </summary>
        private DataLib dataLibrary = null;

        /// <summary>
        /// Constructor accieps data library object
        /// </summary>
        /// <param name="dataLib">Type : DataLib. Data library object that has an open connection. Object of DataLib contains a UniversalDataLibrary Object which contains an open Connection Object.</param>
        internal GoalFolioFundMapping(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Saves the goal plan master and its folio fund mapping details
        /// </summary>
        /// <param name="quotationRow">Type:DataRow. Goal plan master row containing PlanID, MappDate and ReviewDate.</param>
        /// <param name="quotationDetailData">Type : DataSet . The DataSet Object containing the FolioFundDetails table. </param>
        /// <returns> : int. The plan id.</returns>
        internal int SaveMasterDetail(DataRow quotationRow, DataSet quotationDetailData)
        {
            IDbTransaction trans = null;
            IDbConnection conn = null;
            
            int planID = 0;
            bool isMapped = false;

            try
            {
                // The transaction is begun on the data library's connection and handed to each
                // step, so the master update, the delete and the inserts commit or roll back
                // together.
                conn = dataLibrary.GetConnection();
                trans = conn.BeginTransaction();

                // Read before any database work. A DBNull or non-numeric PlanID throws here, and
                // the final catch rolls back the still-empty transaction.
                planID = Convert.ToInt32(quotationRow["PlanID"]);

                // IsMapped follows the detail row count. Three rows give true and three inserts.
                // An empty table gives false: the plan is flagged unmapped, its old mappings are
                // deleted and nothing is written back. A missing FolioFundDetails table yields
                // null, and the NullReferenceException that follows is caught below and rolled
                // back.
                if (quotationDetailData.Tables["FolioFundDetails"].Rows.Count > 0)
                    isMapped = true;

                UpdateGoalPlanMaster(quotationRow,isMapped,trans);
                // The delete has to run before the insert loop; otherwise mappings saved earlier
                // would remain next to the new ones.
                DeleteRecordIfExist(planID, trans);                
                SaveFundFolioDetails(quotationDetailData.Tables["FolioFundDetails"], planID, trans);

                trans.Commit();

                return planID;

            }
            catch (SqlException)
            {
                // Each catch rolls back before rethrowing, so a failure at any step leaves both
                // the plan master and its mapping rows as they were.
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
                               
            }
        }

        private void UpdateGoalPlanMaster(DataRow masterRow,bool isMapped, IDbTransaction trans)
        {
            IDbDataParameter[] objParam = null;
            string spName = "";
            try
            {
                // The name takes the form database.owner.spGoalPlanMastUpdate, with the database
                // chosen from dataLibrary.DBInUse. The row's PlanID, MappDate and ReviewDate are
                // sent with the flag computed by the caller.
                spName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalPlanMastUpdate";

                objParam = new IDbDataParameter[4];

                objParam[0] = new SqlParameter("@PlanID", SqlDbType.Int);
                objParam[0].Value = masterRow["PlanID"];

                objParam[1] = new SqlParameter("@MappDate", SqlDbType.DateTime);
                objParam[1].Value = masterRow["MappDate"];

                objParam[2] = new SqlParameter("@ReviewDate", SqlDbType.DateTime);
                objParam[2].Value = masterRow["ReviewDate"];

                objParam[3] = new SqlParameter("@IsMapped", SqlDbType.Bit);
                objParam[3].Value = isMapped;

                // Runs under the caller's transaction, so this update is undone if the later
                // delete or inserts fail.
                dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, spName, objParam);
               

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
                objParam = null;
            }
        }
        internal DataSet GetDetailData(object planID, int scenID)
        {
            DataSet ds = null;  

            try
            {
                // Both arguments are converted to integers before being put into the batch text.
                // For example, planID "12" with scenID 3 becomes a call to spFolioFundDetailsGet
                // 12,3, and a non-numeric planID throws before any query runs.
                ds = dataLibrary.ExecuteDataset(CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFolioFundDetailsGet " + Convert.ToInt32(planID) + "," + scenID);
                // The procedure has to return at least four result sets; fewer makes the indexer
                // throw. Positions 0 to 3 receive the names that callers look up, so their order
                // must match the procedure's output.
                ds.Tables[0].TableName = "ExistMappInvInMF";
                ds.Tables[1].TableName = "ExistMappInvInLifeInsurance";
                ds.Tables[2].TableName = "ExistMappInvInFixInv";
                ds.Tables[3].TableName = "ExistMappInvInStock";
                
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
        /// Saves the folio fund mapping rows of a goal plan
        /// </summary>
        /// <param name="goalFolioFundDetails">Type: DataTable. Folio fund mapping rows.</param>
        /// <param name="planID">Type: int. The plan id</param>
        /// <param name="trans">Transaction in Progress</param>

        private void SaveFundFolioDetails(DataTable goalFolioFundDetails, int planID, IDbTransaction trans)
        {
            string spName = "";
            IDbDataParameter[] param = null;
          
            try
            {                
                
                // The four parameters are created once and reused. Each iteration overwrites every
                // value before executing, so no row inherits a value from the previous one.
                spName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoalSchemMappSave";
                param = new IDbDataParameter[4];
                param[0] = new SqlParameter("@PlanID", SqlDbType.Int);
                param[1] = new SqlParameter("@FoliID", SqlDbType.Int);
                param[2] = new SqlParameter("@Investtypeid", SqlDbType.Int);
                param[3] = new SqlParameter("@Investtype", SqlDbType.VarChar);
                foreach (DataRow row in goalFolioFundDetails.Rows)
                {
                    // PlanID comes from the argument rather than the row, so every inserted
                    // mapping belongs to the plan being saved.
                    param[0].Value = planID;
                    param[1].Value = row["FoliID"];
                    param[2].Value = row["Investtypeid"];
                    param[3].Value = row["Investtype"];
                    // One procedure call per row, all under the caller's transaction; a failure on
                    // row five also undoes rows one to four.
                    dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, spName, param);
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
       
        #region private methods

        /// <summary>
        /// Deletes the existing mapping data of the respective plan id
        /// </summary>
        /// <param name="planID">Type: int. The plan id</param>
        /// <param name="trans">Transaction in Progress</param>
        private void DeleteRecordIfExist(int planID, IDbTransaction trans)
        {
            string commandText = "";
            try
            {
                // Runs as a text command such as database.owner.spGoalSchemMappDelete 12. SQL
                // Server accepts a procedure name without EXECUTE when it is the first statement
                // of the batch.
                commandText = DBSettings.AppDBName(dataLibrary.DBInUse) + "."
                    + DBSettings.DBObjectOwner
                    + ".spGoalSchemMappDelete "
                    + planID;

                dataLibrary.ExecuteNonQuery(trans, CommandType.Text, commandText);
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

        }
        #endregion
    }
}
