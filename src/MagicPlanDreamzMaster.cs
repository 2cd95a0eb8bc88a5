/*
 * Implements IMFDEPreSaleDAL for this plan by creating a new MagicPlanDreamz around the shared
 * DataLib on each call and returning its result unchanged. Quotation reads, the scenario lookup,
 * the transactional save and the delete all pass through that helper. Their behaviour on blank
 * IDs, missing tables and failed saves is therefore the helper's. Duplicate checks go to
 * CommonPreSale instead, and GetDetailDataCS throws NotSupportedException.
 */
#region

using System.Data;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;

#endregion

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// MagicPlanDreamz is internal, so code outside this assembly reaches it through this public
    /// class.
    /// </summary>
    public class MagicPlanDreamzMaster : IMFDEPreSaleDAL
    {
        #region declaration

        /// <summary>
        /// The DataLib from the constructor, passed to each helper, so every command uses its
        /// connection and its DBInUse database name.
        /// </summary>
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
        /// quotationID may be a boxed int or a DBParameters carrying QuotID and IsCalledFrom; any
        /// other type makes MagicPlanDreamz.GetDetailData throw.
        /// </summary>
        public DataSet GetDetailData(object quotationID, int scenID)
        {
            MagicPlanDreamz magicPlanDreamzDAL = null;

            try
            {
                magicPlanDreamzDAL = new MagicPlanDreamz(dataLibrary);

                return magicPlanDreamzDAL.GetDetailData(quotationID, scenID);
            }
            catch
            {
                throw;
            }
            finally
            {
                magicPlanDreamzDAL = null;
            }
        }

        /// <summary>
        /// Returns only the scenario performance table, the same data that GetDetailData includes
        /// as PerformanceData.
        /// </summary>
        public DataTable GetScenarioDetail(int scenID)
        {
            MagicPlanDreamz magicPlanDreamzDAL = null;

            try
            {
                magicPlanDreamzDAL = new MagicPlanDreamz(dataLibrary);

                return magicPlanDreamzDAL.GetScenarioDetail(scenID);
            }
            catch
            {
                throw;
            }
            finally
            {
                magicPlanDreamzDAL = null;
            }
        }

        /// <summary>
        /// Gets the Quotation - Master data for the requested Quotation ID.
        /// </summary>
        /// <param name="quotationID">Quotation ID.</param>
        /// <returns>Quotation - Master Data Row.</returns>
        public DataRow GetMasterRow(object quotationID)
        {
            // An unknown ID yields a new row with no values rather than null; if that row's QuotID
            // stays DBNull, SaveMasterDetail reads it as 0.
            MagicPlanDreamz magicPlanDreamzDAL = null;

            try
            {
                magicPlanDreamzDAL = new MagicPlanDreamz(dataLibrary);

                return magicPlanDreamzDAL.GetMasterRow(quotationID);
            }
            catch
            {
                throw;
            }
            finally
            {
                magicPlanDreamzDAL = null;
            }
        }

        /// <summary>
        /// Throws NotSupportedException for every argument.
        /// </summary>
        public DataSet GetDetailDataCS(object primaryKey, int scenID)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Returns the unfiltered spMagiPlanDreamzGet result produced by MagicPlanDreamz.GetData.
        /// </summary>
        public DataTable GetData()
        {
            MagicPlanDreamz magicPlanDreamzDAL = null;

            try
            {
                magicPlanDreamzDAL = new MagicPlanDreamz(dataLibrary);

                return magicPlanDreamzDAL.GetData();
            }
            catch
            {
                throw;
            }
            finally
            {
                magicPlanDreamzDAL = null;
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
            // The returned ID is the one that spQuotationSave hands back through its output
            // parameter; if any step fails, nothing is committed and the exception reaches the
            // caller.
            MagicPlanDreamz magicPlanDreamzDAL = null;

            try
            {
                magicPlanDreamzDAL = new MagicPlanDreamz(dataLibrary);

                return magicPlanDreamzDAL.SaveMasterDetail(quotationRow, quotationDetailData);
            }
            catch
            {
                throw;
            }
            finally
            {
                magicPlanDreamzDAL = null;
            }
        }

        /// <summary>
        /// Deletes Quotation Master and Detail Data from Database.
        /// </summary>
        /// <param name="quotationID">Quotation ID.</param>
        /// <returns>True/False.</returns>
        public bool DeleteMasterDetail(object quotationID)
        {
            // Returns true or throws; it never returns false.
            MagicPlanDreamz magicPlanDreamzDAL = null;

            try
            {
                magicPlanDreamzDAL = new MagicPlanDreamz(dataLibrary);

                return magicPlanDreamzDAL.DeleteMasterDetail(quotationID);
            }
            catch
            {
                throw;
            }
            finally
            {
                magicPlanDreamzDAL = null;
            }
        }

      

        public bool IsDupQuotation(string quotNumb, int quotID)
        {
            CommonPreSale commonPreSale = null;

            try
            {
                commonPreSale = new CommonPreSale(dataLibrary);

                return commonPreSale.IsDupQuotation(quotNumb, quotID, 3);
            }
            catch
            {
                throw;
            }
            finally
            {
                commonPreSale = null;
            }
        }
    }

}
