/*
 * Exposes goal-based planning data access through the IMFGoalDetailsDAL and IMFDEPreSaleDAL
 * interfaces by forwarding calls to a GoalBasePlanning instance. Each forwarding method builds a
 * new GoalBasePlanning around the DataLib given to the constructor. It returns that object's
 * result unchanged and lets any exception pass up with its original stack trace. The only state
 * shared between calls is that DataLib, so every operation runs against the database settings it
 * carries. GetData and GetScenarioDetail are not forwarded and throw NotSupportedException
 * instead.
 */
#region

using System.Data;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;

#endregion

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Callers may hold this object as either interface; both sets of members reach
    /// GoalBasePlanning in the same way.
    /// </summary>
    public class GoalBasePlanningMaster : IMFGoalDetailsDAL, IMFDEPreSaleDAL
    {
        /// <summary>
        /// Set once in the constructor and handed to every GoalBasePlanning created below; the
        /// constructor stores the value as given and does not check it for null.
        /// </summary>
        private readonly DataLib dataLibrary = null;

        #region Constructors

        /// <summary>
        /// Overloaded Ctor.
        /// </summary>
        public GoalBasePlanningMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        /// <summary>
        /// Both arguments are passed through untouched, so the forms quotationID may take are
        /// whatever GoalBasePlanning.GetDetailData accepts.
        /// </summary>
        public DataSet GetDetailData(object quotationID, int scenID)
        {
            GoalBasePlanning goalBasePlanningDAL = null;

            try
            {
                // A new helper is built on every call, so this class keeps nothing from one call
                // to the next apart from the shared DataLib.
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);

                return goalBasePlanningDAL.GetDetailData(quotationID, scenID);
            }
            catch
            {
                // throw; rethrows the caught exception unchanged and keeps its stack trace; every
                // method in this class follows the same pattern.
                throw;
            }
            finally 
            {
                goalBasePlanningDAL = null;
            }
        }

        /// <summary>
        /// Forwards the master row and the detail DataSet to
        /// GoalBasePlanning.SaveUltraTarangPlanMast and returns the int it gives back.
        /// </summary>
        public int SaveUltraTarangPlanMast(DataRow quotationRow, DataSet quotationDetailData)
        {
            GoalBasePlanning goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);

                return goalBasePlanningDAL.SaveUltraTarangPlanMast(quotationRow, quotationDetailData);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }
        }

        /// <summary>
        /// Takes only a quotation object, with no scenario ID, and returns
        /// GoalBasePlanning.GetUltraDetailData's DataSet as is.
        /// </summary>
        public DataSet GetUltraDetailData(object quotationID)
        {
            GoalBasePlanning goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);

                return goalBasePlanningDAL.GetUltraDetailData(quotationID);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }
        }

        /// <summary>
        /// Same argument shape as GetDetailData, but the call goes to
        /// GoalBasePlanning.GetDetailDataCS.
        /// </summary>
        public DataSet GetDetailDataCS(object quotationID, int scenID)
        {
            GoalBasePlanning goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);

                return goalBasePlanningDAL.GetDetailDataCS(quotationID, scenID);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }
        }

        /// <summary>
        /// Gets the Quotation - Master data for the requested Quotation ID.
        /// </summary>
        /// <param name="quotationID">Quotation ID.</param>
        /// <returns>Quotation - Master Data Row.</returns>
        public DataRow GetMasterRow(object quotationID)
        {
            // The row comes straight from GoalBasePlanning.GetMasterRow; this class does not
            // handle the case where no row is found.
            GoalBasePlanning goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);

                return goalBasePlanningDAL.GetMasterRow(quotationID);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }
        }

        /// <summary>
        /// Saves the Quotation - Master and Detail Data in the database.
        /// </summary>
        /// <param name="quotationRow">Master Row to save.</param>
        /// <param name="quotationDetailData">Detail DataSet to save.</param>
        /// <returns>Quotation ID.</returns>
        public int SaveMasterDetail(DataRow quotationRow, DataSet quotationDetailData)
        {
            // The returned quotation ID is exactly the value GoalBasePlanning.SaveMasterDetail
            // returns; any transaction handling lives in that method, not here.
            GoalBasePlanning goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);

                return goalBasePlanningDAL.SaveMasterDetail(quotationRow, quotationDetailData);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }
        }

        /// <summary>
        /// Deletes Quotation Master and Detail Data from Database.
        /// </summary>
        /// <param name="quotationID">Quotation ID.</param>
        /// <returns>True/False.</returns>
        public bool DeleteMasterDetail(object quotationID)
        {
            // Whatever GoalBasePlanning.DeleteMasterDetail returns or throws reaches the caller
            // unchanged.
            GoalBasePlanning goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);

                return goalBasePlanningDAL.DeleteMasterDetail(quotationID);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }
        }

        #region Unused Methods

        /// <summary>
        /// Throws NotSupportedException on every call, so code holding this object through an
        /// interface must not call GetData on it.
        /// </summary>
        public DataTable GetData()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Throws NotSupportedException for any scenID.
        /// </summary>
        public DataTable GetScenarioDetail(int scenID)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Unlike the two members above, this one is forwarded: the quotation number and ID reach
        /// GoalBasePlanning.IsDupQuotation as given.
        /// </summary>
        public bool IsDupQuotation(string quotNumb, int quotID)
        {
            GoalBasePlanning goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);

                return goalBasePlanningDAL.IsDupQuotation(quotNumb, quotID);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }
        }

        #endregion

        #region IMFGoalDetailsDAL Members

        /// <summary>
        /// The fund ID is passed as an object, so its accepted types are set by
        /// GoalBasePlanning.GetFundDetails.
        /// </summary>
        public DataTable GetFundDetails(object fundID)
        {
            GoalBasePlanning goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);
                
                return goalBasePlanningDAL.GetFundDetails(fundID);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }
        }

        /// <summary>
        /// Forwards MembId unchanged and returns the DataSet that GoalBasePlanning.GetExistLIData
        /// builds.
        /// </summary>
        public DataSet GetExistLIData(object MembId)
        {
            GoalBasePlanning goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);

                return goalBasePlanningDAL.GetExistLIData(MembId);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }
        }

        /// <summary>
        /// Forwards ModeID unchanged to GoalBasePlanning.GetModelFolioFundDetails.
        /// </summary>
        public DataTable GetModelFolioFundDetails(object ModeID)
        {
            GoalBasePlanning goalBasePlanningDAL = null;
            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);
                return goalBasePlanningDAL.GetModelFolioFundDetails(ModeID);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }

        }

        /// <summary>
        /// Returns a single DataRow for qustnID, exactly as GoalBasePlanning.GetRiskProfiler
        /// supplies it.
        /// </summary>
        public DataRow GetRiskProfiler(object qustnID)
        {
            GoalBasePlanning goalBasePlanningDAL = null;
            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);
                return goalBasePlanningDAL.GetRiskProfiler(qustnID);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }
        }

        /// <summary>
        /// Passes the member object and the risk ID straight through and returns the int from
        /// GoalBasePlanning.SaveUserRiskProfileDetail.
        /// </summary>
        public int SaveUserRiskProfileDetail(object MembId, int riskId)
        {
            GoalBasePlanning goalBasePlanningDAL = null;
            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);
                return goalBasePlanningDAL.SaveUserRiskProfileDetail(MembId, riskId);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }

        }

        /// <summary>
        /// All three arguments, including Type and IsSIP, reach
        /// GoalBasePlanning.GetModelBSEFolioFundDetails unchanged.
        /// </summary>
        public DataTable GetModelBSEFolioFundDetails(object ModeID, string Type, bool IsSIP)
        {
            GoalBasePlanning goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new GoalBasePlanning(dataLibrary);

                return goalBasePlanningDAL.GetModelBSEFolioFundDetails(ModeID, Type, IsSIP);
            }
            catch
            {
                throw;
            }
            finally
            {
                goalBasePlanningDAL = null;
            }
        }

        #endregion
    }
}
