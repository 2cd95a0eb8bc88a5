using System;

using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.DEMasterDetailExtended;
using Bralerio.Shared.VMGold.Common;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Data access for customized withdrawal plans.
    /// </summary>
    public class CustomizedWithdrawalPlanMaster : IMFDEPreSaleDAL
    {

        #region Private Members
        /// <summary>
        /// Data library used for database access.
        /// </summary>
        private DataLib dataLibrary = null;
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataLib"></param>
        public CustomizedWithdrawalPlanMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// not supported for customized withdrawal plans.
        /// </summary>
        public System.Data.DataSet GetDetailDataCS(object primaryKey, int scenID)
        {
            // Only GetDetailData is supported for these plans; calls to this always throw.
            throw new NotSupportedException();
        }

        /// <summary>
        /// used to get Quotations for view 
        /// </summary>
        public System.Data.DataTable GetData()
        {
            CustomizedWithdrawalPlan objCWPMast = null;
            try
            {
                // A new worker object is built per call around the shared data library, so no
                // state carries over between calls.
                objCWPMast = new CustomizedWithdrawalPlan(dataLibrary);
                return objCWPMast.GetData();
            } catch {
                throw;
            } finally {
                objCWPMast = null;
            }
        }

        /// <summary>
        /// used to get the row of Master 
        /// </summary> 
        public System.Data.DataRow GetMasterRow(object primaryKey)
        {
            CustomizedWithdrawalPlan objCWPMast = null;
            try
            {
                objCWPMast = new CustomizedWithdrawalPlan(dataLibrary);
                return objCWPMast.GetMasterRow(primaryKey);
            } catch {
                throw;
            } finally {
                objCWPMast = null;
            }
        }

        /// <summary>
        /// used to get withdrawal rules of a plan or processed plan data.
        /// </summary>
        /// <param name="scenID"></param>
        /// <returns></returns>
        public System.Data.DataSet GetDetailData(object primaryKey, int scenID)
        {
            CustomizedWithdrawalPlan objCWPMast = null;
            try
            {
                objCWPMast = new CustomizedWithdrawalPlan(dataLibrary);
                // The second argument picks rules (0) or processed data (non-zero); see
                // CustomizedWithdrawalPlan.GetDetailData for the key type each needs.
                return objCWPMast.GetDetailData(primaryKey, scenID);
            } catch {
                throw;
            } finally {
                objCWPMast = null;
            }
        }

        /// <summary>
        /// Runs the same listing procedure as GetData, with the scenario ID appended as its
        /// argument.
        /// </summary>
        public System.Data.DataTable GetScenarioDetail(int scenID)
        {
            CustomizedWithdrawalPlan objCWPMast = null;
            try
            {
                objCWPMast = new CustomizedWithdrawalPlan(dataLibrary);
                return objCWPMast.GetScenarioDetail(scenID);
            }
            catch
            {
                throw;
            }
            finally
            {
                objCWPMast = null;
            }
        }

        /// <summary>
        /// used to delete data
        /// </summary>
        /// <param name="primarykey"></param>
        /// <returns>true if success else false</returns>
        public bool DeleteMasterDetail(object primaryKey)
        {
            CustomizedWithdrawalPlan objCWPMast = null;
            try
            {
                objCWPMast = new CustomizedWithdrawalPlan(dataLibrary);
                return objCWPMast.DeleteMasterDetail(primaryKey);
            } catch {
                throw;
            } finally {
                objCWPMast = null;
            }
        }

        /// <summary>
        /// used to save data
        /// </summary>
        /// <param name="masterRow"></param>
        /// <param name="detailData"></param>
        /// <returns>plan id</returns>
        public int SaveMasterDetail(System.Data.DataRow masterRow, System.Data.DataSet detailData)
        {
            CustomizedWithdrawalPlan objCWPMast = null;
            try
            {
                objCWPMast = new CustomizedWithdrawalPlan(dataLibrary);
                // Returns the plan ID, which is generated by the database for a new plan.
                return objCWPMast.SaveMasterDetail(masterRow, detailData);
            } catch {
                throw;
            } finally {
                objCWPMast = null;
            }
        }

        /// <summary>
        /// to check duplicate quotation number.
        /// </summary>
        /// <param name="quotNumb"></param>
        /// <param name="quotID"></param>
        /// <returns>true if duplicate</returns>
        public bool IsDupQuotation(string quotNumb, int quotID)
        {
            CustomizedWithdrawalPlan objCWPMast = null;
            try
            {
                objCWPMast = new CustomizedWithdrawalPlan(dataLibrary);
                // Pass the plan's own ID so the plan itself is not counted as a duplicate, or 0
                // for a new plan.
                return objCWPMast.IsDupQuotation(quotNumb, quotID);
            } catch {
                throw;
            } finally {
                objCWPMast = null;
            }
        }
        #endregion Public Methods
    }
}
