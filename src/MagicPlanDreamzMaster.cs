#region

using System.Data;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;

#endregion

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// A facade that exposes MagicPlanDreamz through IMFDEPreSaleDAL. Each call creates a new
    /// MagicPlanDreamz on the shared DataLib. Exceptions propagate unchanged.
    /// </summary>
    public class MagicPlanDreamzMaster : IMFDEPreSaleDAL
    {
        #region declaration

        private readonly DataLib dataLibrary = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Overloaded Ctor.
        /// </summary>
        public MagicPlanDreamzMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        /// <summary>
        /// The quotation may be a boxed int or a DBParameters with QuotID and IsCalledFrom, as
        /// MagicPlanDreamz.GetDetailData requires.
        /// </summary>
        public DataSet GetDetailData(object quotationID, int scenID)
        {
            MagicPlanDreamz goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new MagicPlanDreamz(dataLibrary);

                return goalBasePlanningDAL.GetDetailData(quotationID, scenID);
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
        /// Returns the same performance table that GetDetailData includes as PerformanceData.
        /// </summary>
        public DataTable GetScenarioDetail(int scenID)
        {
            MagicPlanDreamz goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new MagicPlanDreamz(dataLibrary);

                return goalBasePlanningDAL.GetScenarioDetail(scenID);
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
            MagicPlanDreamz goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new MagicPlanDreamz(dataLibrary);

                // If the quotation is not found, the result is a new detached row rather than
                // null.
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
        /// Always throws NotSupportedException.
        /// </summary>
        public DataSet GetDetailDataCS(object primaryKey, int scenID)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Returns the table from spMagiPlanDreamzGet called with no ID.
        /// </summary>
        public DataTable GetData()
        {
            MagicPlanDreamz goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new MagicPlanDreamz(dataLibrary);

                return goalBasePlanningDAL.GetData();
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
            MagicPlanDreamz goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new MagicPlanDreamz(dataLibrary);

                // The master and all detail tables are saved in one transaction. The DataSet must
                // contain the table names GetDetailData produces.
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
            MagicPlanDreamz goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new MagicPlanDreamz(dataLibrary);

                // Returns true only after a committed delete. Failures throw.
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

      

        /// <summary>
        /// The duplicate check goes through CommonPreSale with quotation type 3, the same type
        /// SaveMasterDetail writes.
        /// </summary>
        public bool IsDupQuotation(string quotNumb, int quotID)
        {
            CommonPreSale goalBasePlanningDAL = null;

            try
            {
                goalBasePlanningDAL = new CommonPreSale(dataLibrary);

                return goalBasePlanningDAL.IsDupQuotation(quotNumb, quotID, 3);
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
    }

}
