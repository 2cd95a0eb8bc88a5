#region using directives
using System;
using System.Data;
using System.Data.OleDb;

using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

using SQLDAL = System.Data.SqlClient;

#endregion

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class UltraTarangPlanning : Bralerio.AppServices.DataAccess.IDAL.VMGold.MF.IMFDEPreSaleDAL
    {
        private DataLib dataLibrary = null;
        /// <summary>Initializes a new instance of the UltraTarangPlanning class.</summary>
        public UltraTarangPlanning(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>This operation is to delete a row from the table.</summary>
        /// <param name="quotationID">quotationID.</param>	
        /// <returns>True if deleted.</returns>
        public bool DeleteMasterDetail(Object quotationID)
        {
            bool flag = false;
            IDbTransaction dbTran = null;
            IDbConnection dbCon = null;
            string spName = "";

            try
            {

                // Single quotes in the id are doubled so the value stays inside the quoted
                // argument of the procedure call.
                spName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                          ".spUltraTarangPlanningDelete '" + Convert.ToString(quotationID).Replace("'", "''") + "'";

                dbCon = dataLibrary.GetConnection();
                // The delete runs inside a transaction on a connection from the data library, and
                // only a commit that succeeds sets the result to true.
                dbTran = dbCon.BeginTransaction();
                dataLibrary.ExecuteNonQuery(dbTran, CommandType.Text, spName);


                // If the procedure throws, the commit is skipped and the error goes to the caller.
                dbTran.Commit();
                flag = true;
            }
            catch (SQLDAL.SqlException)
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
                if (dbTran != null)
                {
                    dbTran.Dispose();
                }
            }
            return flag;
        }

        /// <summary>This method checks for the duplicate Quotation Number.</summary>
        /// <param name="quotNumb">Quotation Number.</param>
        /// <param name="quotID">Quotation id.</param>
        /// <returns>True if duplicate. False, otherwise.</returns>
        public bool IsDupQuotation(string quotNumb, int quotID)
        {
            bool status = false;
            int intstatus = 0;
            try
            {
             

                // Null quotation numbers become an empty string and quotes are doubled before the
                // value is put into the text; the id is written as a number.
                intstatus = System.Convert.ToInt32(dataLibrary.ExecuteScalar(System.Data.CommandType.Text, "Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spUltraGoalPlanQuotNoDuplCheck " + quotID + ",'" + (quotNumb ?? string.Empty).Replace("'", "''") + "'"));
              
                // Only a scalar of exactly 1 counts as a duplicate; any other number gives false.
                if (intstatus == 1)
                {
                    status = true;
                }

                return status;
            }
            catch (SQLDAL.SqlException)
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
                // The data library's connection is closed after this check; the field is kept, so
                // a later call on this instance opens it again.
                if (dataLibrary != null)
                {
                    dataLibrary.Dispose();
                }
            }
        }
    }
}
