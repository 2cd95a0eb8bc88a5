namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    using System;
    using Bralerio.Shared.DataAccess;
    using System.Data;
    using Bralerio.Shared;
    using Bralerio.Shared.VMGold;

    /// <summary>
    /// Contains common methods for this tier
    /// </summary>
    internal class CommonPreSale
    {
        private DataLib dataLibrary = null;

        /// <summary>
        /// Constructor (internal)
        /// </summary>
        /// <param name="dataLib">Data library object</param>
        internal CommonPreSale(DataLib dataLib)
        {
            try
            {
                dataLibrary = dataLib;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Checks for duplication of QuotationNumber for a particular quotation type
        /// </summary>
        /// <param name="quotNumb">quotNumb</param>
        /// <param name="quotID">quotID</param>
        /// <param name="type">type</param>
        /// <returns>indicates whether Quotation Number is duplicated</returns>
        internal bool IsDupQuotation(string quotNumb, int quotID, int type)
        {
            string sql = "";
            bool status = false;

            try
            {
                // Quotes inside the number are doubled so the value stays a single SQL string
                // literal. The record with quotID is left out, so re-saving an existing quotation
                // does not match itself, and only quotations of the same type are compared.
                sql = "SELECT QuotNumb FROM " + Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) +
                        "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".UMPSQuotMast WHERE QuotNumb='" +
                        (quotNumb ?? string.Empty).Replace("'", "''") + "' AND QuotID <> " + quotID + " AND QuotType =" + type;
                object objectChk = this.dataLibrary.ExecuteScalar(CommandType.Text, sql);

                // ExecuteScalar yields null when no row matches, so any returned row means another
                // quotation of this type already uses the number.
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
    }
}
