/*
 * Exposes FreedomULIP's quotation operations through the IMFDEPreSaleDAL interface. Each working
 * method builds a fresh FreedomULIP on the shared DataLib, forwards the call and returns its
 * result unchanged, letting exceptions pass through untouched.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// The DataLib given here is passed to every helper this class creates, so all calls use the
    /// same database selection and connection source.
    /// </summary>
    public class FreedomULIPMaster : IMFDEPreSaleDAL
    {
        DataLib dataLibrary = null;

        public FreedomULIPMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// scenID is not passed on. The quotation ID goes through as given, so it must be a boxed
        /// int or a DBParameters holding QuotID and IsCalledFrom.
        /// </summary>
        public DataSet GetDetailData(object quotationID, int scenID)
        {
            FreedomULIP aFreedomULIP = null;

            try
            {
                aFreedomULIP = new FreedomULIP(dataLibrary);
                return aFreedomULIP.GetDetailData(quotationID);
            }
            catch
            {
                throw;
            }
            finally
            {
                aFreedomULIP = null;
            }
        }

        /// <summary>
        /// Throws NotSupportedException on every call; no query runs.
        /// </summary>
        public DataSet GetDetailDataCS(object quotationID, int scenID)
        {
            throw new NotSupportedException();
        }

        public DataTable GetScenarioDetail(int scenID)
        {
            return null;
        }

        public DataRow GetMasterRow(object quotationID)
        {
            FreedomULIP aFreedomULIP = null;

            try
            {
                aFreedomULIP = new FreedomULIP(dataLibrary);
                return aFreedomULIP.GetMasterRow(quotationID);
            }
            catch
            {
                throw;
            }
            finally
            {
                aFreedomULIP = null;
            }
        }

        public DataTable GetData()
        {
            FreedomULIP aFreedomULIP = null;

            try
            {
                aFreedomULIP = new FreedomULIP(dataLibrary);
                return aFreedomULIP.GetData();
            }
            catch
            {
                throw;
            }
            finally
            {
                aFreedomULIP = null;
            }
        }

        /// <summary>
        /// Returns the quotation ID produced by the master save. A failure has already been rolled
        /// back inside FreedomULIP before the exception reaches the caller.
        /// </summary>
        public int SaveMasterDetail(DataRow quotationRow, DataSet quotationDetailData)
        {
            FreedomULIP aFreedomULIP = null;

            try
            {
                aFreedomULIP = new FreedomULIP(dataLibrary);
                return aFreedomULIP.SaveMasterDetail(quotationRow, quotationDetailData);

            }
            catch
            {
                throw;
            }
            finally
            {
                aFreedomULIP = null;
            }
        }

        public bool DeleteMasterDetail(object quotationID)
        {
            FreedomULIP aFreedomULIP = null;

            try
            {
                aFreedomULIP = new FreedomULIP(dataLibrary);
                return aFreedomULIP.DeleteMasterDetail(quotationID);
            }
            catch
            {
                throw;
            }
            finally
            {
                aFreedomULIP = null;
            }
        }

        public bool IsDupQuotation(string quotNumb, int quotID)
        {
            CommonPreSale aCommon = null;
            try
            {
                aCommon = new CommonPreSale(dataLibrary);
                return aCommon.IsDupQuotation(quotNumb, quotID, 2);
            }
            catch
            {
                throw;
            }
            finally
            {
                aCommon = null;
            }
        }
    }
}
