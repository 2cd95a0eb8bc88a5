using System;
using System.Data;
using System.Data.SqlClient;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for QuotationMI.
	/// </summary>
	internal class QuotationMI
	{
		#region PRIVATE DATA MEMBERS

		/// <summary>
		/// Every data method dereferences this, so an instance built with the parameterless
		/// constructor fails on its first query.
		/// </summary>
		private DataLib dataLib = null;

		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// The default constructor initializes an instance of
		/// the class with the default initial property value.
		/// </summary>
		internal QuotationMI()
		{
		}

		/// <summary>
		/// Constructor that accepts dataLibrary instance object. The 
		/// dataLibrary object specifies the database connection string.
		/// </summary>
		/// <param name="dataLibrary"></param>
		internal QuotationMI(DataLib dataLibrary)
		{
			dataLib = dataLibrary;
		}

		#endregion

		#region INTERNAL METHODS

		/// <summary>
		/// This method returns the data in the form of DataTable.
		/// </summary>
		/// <returns>Returns the DataTable</returns>
		internal DataTable GetData()
		{
            string retSel = "";
            DataTable tblCompInsuCouncelor = null;
            try
            {
                // The database name comes from the active database setting, so the same procedure
                // is called in whichever database the library currently targets.
                retSel = "Execute " + DBSettings.AppDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spLookupCompInsuCouncelor";

                tblCompInsuCouncelor = dataLib.GetDataTable(retSel, "CompInsuCouncelor");
            }
            catch (SqlException sqlErr)
            {
                throw new Bralerio.AppServices.Exception.Exception(
                    "SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.GetData() "
                    + sqlErr.Message, sqlErr);
            }
            catch (System.Exception err)
            {
                throw new Bralerio.AppServices.Exception.Exception(
                    "SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.GetData() "
                    + err.Message, err);
            }

            return tblCompInsuCouncelor;
		}

		/// <summary>
		/// This method returns the data in the form of DataRow for the given master ID.
		/// </summary>
		/// <param name="profileID">Master ID of the master record to view.</param>
		/// <returns>Returns the Master data</returns>
		internal DataRow GetMasterRow(object profileID)
		{
			DataRow row = null;
			DataTable dt = null;
			string retSel = "";

			try
			{
                retSel = "Execute " + DBSettings.AppDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCompInsuCounselorGet";
                // Convert.ToInt32 throws on null, DBNull or non-numeric input before any SQL runs,
                // and its result is a plain integer appended to the command text.
                dt = dataLib.GetDataTable(retSel + " " + Convert.ToInt32(profileID));
				// With no match the caller gets a new detached row carrying the result's columns,
				// not null, so callers cannot tell "not found" by a null check.
				row = dt.Rows.Count >= 1 ? dt.Rows[0] : dt.NewRow();
			}
			catch (SqlException sqlErr)
			{
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.GetMasterRow() "
					+ sqlErr.Message, sqlErr);
			}
			catch (System.Exception err)
			{
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.GetMasterRow() "
					+ err.Message, err);
			}

			return row;
		}

		/// <summary>
		/// This method returns the data in the form of DataTable for the master and detail IDs.
		/// </summary>
		/// <param name="profileID">Master ID to view the dataset.</param>
		/// <returns>Returns the DataSet</returns>
		internal DataSet GetDetailData(object profileID)
		{
			DataSet dsData = new DataSet();
			string sql = "";

			try
			{
				sql = "EXECUTE " + DBSettings.AppDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCompInsuCounselorData " 
					+ Convert.ToInt32(profileID);

				// The procedure must return at least three result sets in this order; fewer makes
				// the renaming below throw, and the names are what the save path relies on.
				dsData = dataLib.ExecuteDataset(CommandType.Text, sql);

				// These names drive the DataType letter chosen in SaveQuotationDetail, so renaming
				// them here breaks the save path.
				dsData.Tables[0].TableName = "EducationData";
				dsData.Tables[1].TableName = "LoansData";
				dsData.Tables[2].TableName = "DreamsData";
			}
			catch (SqlException sqlErr)
			{
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.GetDetailData() "
					+ sqlErr.Message, sqlErr);
			}
			catch (System.Exception err)
			{
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.GetDetailData() "
					+ err.Message, err);
			}

			return dsData;
		}

		/// <summary>
		/// This method deletes the Master data for the given master ID.
		/// </summary>
		/// <param name="profileID">Master ID of the master record to delete.</param>
		/// <returns>Returns true if data deleted; false if any problem in deleting.</returns>
		internal bool DeleteMasterDetail(object profileID)
		{
			// The delete runs without an explicit transaction.
			string sp = "";
			bool deleted = false;

			IDbDataParameter[] prm = new SqlParameter[1];
			prm[0] = new SqlParameter("@profNumb", SqlDbType.Int);
			prm[0].Value = profileID;
			
			try
			{
				sp = DBSettings.AppDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCompInsuCounselorDelete ";

				dataLib.ExecuteNonQuery(CommandType.StoredProcedure, sp, prm);
				// Reaching this line means the call returned; any failure throws instead of
				// returning false.
				deleted = true;
			}
			catch (SqlException sqlErr)
			{
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.DeleteMasterDetail() "
					+ sqlErr.Message, sqlErr);
			}
			catch (System.Exception err)
			{
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.DeleteMasterDetail() "
					+ err.Message, err);
			}

			return deleted;
		}

		/// <summary>
		/// This method saves the master and detail data into the database.
		/// </summary>
		/// <param name="profileRow">Master data in the form of DataRow.</param>
		/// <param name="profileDetailData">Detail data in the form of DataTable.</param>
		/// <returns>void</returns>
		internal int SaveMasterDetail(DataRow profileRow, DataSet profileDetailData)
		{
			// Master save, detail delete and detail inserts share this one transaction, so a
			// failure in any of them rolls back all.
			IDbTransaction trans = null;
			IDbConnection conn = null;
            int profID = 0;
            string errMessage = "";

			try
			{
                // A null ProfNumb marks a new quotation; only new ones are checked for a clashing
                // ProfId, since an update keeps its own.
                if (profileRow["ProfNumb"] == System.DBNull.Value)
                {
                    //Check for a duplicate quotation ID.
                    //If yes throw an exception saying that the record already exists in database.
                    if (IsRecordExist(profileRow["ProfId"].ToString()))
                    {
                        ErrorCollection errColl = new ErrorCollection();
                        errMessage = "Record already exists with the Quotation ID " + profileRow["ProfId"].ToString() + ".";

                        errColl.Add(
                            new Error(ErrorTypes.Message, SeverityTypes.Warning,
                                0, "Duplicate", errMessage));

                        // Thrown before the transaction opens, so the rollback in the handler
                        // below is skipped because trans is still null.
                        throw new Bralerio.AppServices.Exception.Exception(errColl);
                    }
                }

				conn = dataLib.GetConnection();	  
				trans = conn.BeginTransaction();

				// Master must be saved first: it writes the generated ProfNumb back into
				// profileRow, and the detail delete and inserts read it from there.
				SaveQuotationMaster(profileRow, trans);
				SaveQuotationDetail(profileRow, profileDetailData, trans);

				if (profileRow["ProfNumb"] != System.DBNull.Value)
				{
					// After a successful master save ProfNumb is always set, so this returns the
					// new or existing profile number.
					profID = Convert.ToInt32(profileRow["ProfNumb"]);
				}

				trans.Commit();
			}
            catch (Bralerio.AppServices.Exception.Exception appEx)
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
                // "throw appEx" resets the stack trace to this line, unlike a bare throw.
                throw appEx;
            }
			catch (SqlException sqlErr)
			{
				if (trans != null)
					trans.Rollback();
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.SaveMasterDetail() "
					+ sqlErr.Message, sqlErr);
			}
			catch (System.Exception err)
			{
				if (trans != null)
					trans.Rollback();
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.SaveMasterDetail() "
					+ err.Message, err);
			}
			finally
			{
				// Only the transaction is disposed here; the connection from GetConnection is left
				// as returned.
				if (trans != null)
				{
					trans.Dispose();
				}
			}

			return profID;
		}

        /// <summary>
        /// This method checks whether the same record exists in the database.
        /// </summary>
        /// <param name="quotNo">ID of the master record to check for existence in database</param>
        /// <returns>Returns true if master already exists in database;Otherwise false.</returns>
        private bool IsRecordExist(string quotNo)
        {
            string sql = "";
            bool blnExist = false;

            try
            {
                // ProfID is a string key; quotes are doubled so a value such as O'Neil stays
                // inside the literal.
                sql = "Select count(*) from " + DBSettings.AppDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner
                    + ".UXCounMast ";
                sql += " where ProfID = '" + (quotNo ?? "").Replace("'", "''") + "'";

                object objCount = dataLib.ExecuteScalar(CommandType.Text, sql);

                if (objCount != null)
                {
                    // Convert.ToInt16 overflows above 32767 matches; any count above zero means
                    // the ID is taken.
                    if (Convert.ToInt16(objCount) > 0)
                        blnExist = true;
                }

                return blnExist;
            }
            catch
            {
                throw;
            }
        }

		/// <summary>
		/// This method saves the quotation detail data to the database.
		/// Function deletes the existing data for the master ID and insert the data afresh to the database.
		/// </summary>
		/// <param name="profileRow">Master data in the form of DataRow.</param>
		/// <param name="detailTable">Detail data in the form of DataSet.</param>
		/// <param name="trans">Transaction instance.</param>
		/// <returns>void</returns>
		private void SaveQuotationDetail(DataRow profileRow, DataSet detailTable, IDbTransaction trans)
		{
			string sql = "";
			string sp = "";
			
			try
			{
				//To delete the existing data before inserting into the database
                sql = "Delete from " + DBSettings.AppDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner
                        + ".UXCounDeta where ProfNumb = " + Convert.ToInt32(profileRow["ProfNumb"]);
				dataLib.ExecuteNonQuery(trans, CommandType.Text, sql);

                sp = DBSettings.AppDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner
                        + ".spCompInsuCounsDetailSave";

				// The array is refilled with fresh parameter objects per row because a
				// SqlParameter cannot belong to two commands at once.
				IDbDataParameter[] prm = new SqlParameter[5];

				foreach (DataTable dt in detailTable.Tables)
				{
					foreach (DataRow row in dt.Rows)
					{
						// DataType is stamped from the table name: E for education, L for loans, D
						// for goals; rows in other tables keep whatever DataType they already
						// hold.
						if(dt.TableName == "EducationData") row["DataType"] = 'E';
						else if(dt.TableName == "LoansData") row["DataType"] = 'L';
						else if(dt.TableName == "DreamsData") row["DataType"] = 'D';

						prm[0] = new SqlParameter("@DataType", SqlDbType.VarChar, 1);
						prm[0].Value = row["DataType"];

						prm[1] = new SqlParameter("@Description", SqlDbType.VarChar, 50);
						prm[1].Value = row["Description"];

						// YearRema is sent as TinyInt, so values outside 0 to 255 fail at the
						// database.
						prm[2] = new SqlParameter("@YearRema", SqlDbType.TinyInt);
						prm[2].Value = row["YearRema"];
						
						prm[3] = new SqlParameter("@Amount", SqlDbType.Int);
						prm[3].Value = row["Amount"];
		
						prm[4] = new SqlParameter("@ProfNumb", SqlDbType.Int);

						prm[4].Value = profileRow["ProfNumb"];
						dataLib.ExecuteNonQuery(trans, CommandType.StoredProcedure, sp, prm);
					}
				}				
			}
			catch (SqlException sqlErr)
			{
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.SaveQuotationDetail() "
					+ sqlErr.Message, sqlErr);
			}
			catch (System.Exception err)
			{
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.SaveQuotationDetail() "
					+ err.Message, err);

			}
		}
		
		/// <summary>
		/// This method save the quotation master data to the database.
		/// </summary>
		/// <param name="profileRow">Master data in the form of DataRow.</param>
		/// <param name="trans">Transaction instance.</param>
		private void SaveQuotationMaster(DataRow profileRow, IDbTransaction trans)
		{
			string sp = "";
			int pfNum = 0;
				
			try
			{
				// Zero is sent for a new quotation; the procedure is expected to return the
				// assigned number through the InputOutput parameter.
				if (profileRow["ProfNumb"] != System.DBNull.Value)
				{
					pfNum = Convert.ToInt32(profileRow["ProfNumb"]);
				}

                sp = DBSettings.AppDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner
                    + ".spCompInsuCounselorSave";

				IDbDataParameter[] prm = new SqlParameter[20];


				prm[0] = new SqlParameter("@ProfDate", SqlDbType.SmallDateTime);
				prm[0].Value = profileRow["ProfDate"];

				prm[1] = new SqlParameter("@Name", SqlDbType.VarChar, 50);
				prm[1].Value = profileRow["Name"];

				prm[2] = new SqlParameter("@BirtDate", SqlDbType.SmallDateTime);
				prm[2].Value = profileRow["BirtDate"];

				prm[3] = new SqlParameter("@DateGenu", SqlDbType.Bit);
				prm[3].Value = profileRow["DateGenu"];

				prm[4] = new SqlParameter("@SuppYear", SqlDbType.TinyInt);
				prm[4].Value = profileRow["SuppYear"];
				
				prm[5] = new SqlParameter("@AnnuTakeHome", SqlDbType.Decimal);
				prm[5].Value = profileRow["AnnuTakeHome"];

				prm[6] = new SqlParameter("@BasiExpe", SqlDbType.Int);
				prm[6].Value = profileRow["BasiExpe"];

				prm[7] = new SqlParameter("@LifeStylExpe", SqlDbType.Int);
				prm[7].Value = profileRow["LifeStylExpe"];

				prm[8] = new SqlParameter("@RunnCred", SqlDbType.Int);
				prm[8].Value = profileRow["RunnCred"];

				prm[9] = new SqlParameter("@EmerExpe", SqlDbType.Int);
				prm[9].Value = profileRow["EmerExpe"];

				prm[10] = new SqlParameter("@FinaExpe", SqlDbType.Int);
				prm[10].Value = profileRow["FinaExpe"];

				prm[11] = new SqlParameter("@MediProt", SqlDbType.Int);
				prm[11].Value = profileRow["MediProt"];

				prm[12] = new SqlParameter("@AcciProt", SqlDbType.Int);
				prm[12].Value = profileRow["AcciProt"];

				prm[13] = new SqlParameter("@PensProv", SqlDbType.Int);
				prm[13].Value = profileRow["PensProv"];

				prm[14] = new SqlParameter("@ExisInsu", SqlDbType.Int);
				prm[14].Value = profileRow["ExisInsu"];

				prm[15] = new SqlParameter("@InteRate", SqlDbType.Decimal);
				prm[15].Value = profileRow["InteRate"];

				prm[16] = new SqlParameter("@InflRate", SqlDbType.Decimal);
				prm[16].Value = profileRow["InflRate"];

				prm[17] = new SqlParameter("@EducInflRate", SqlDbType.Decimal);
				prm[17].Value = profileRow["EducInflRate"];

				prm[18] = new SqlParameter("@ProfId", SqlDbType.VarChar, 50);
				prm[18].Value = profileRow["ProfId"];

				prm[19] = new SqlParameter("@ProfNumb", SqlDbType.Int);
				prm[19].Direction = ParameterDirection.InputOutput;
				prm[19].Value = pfNum;
						
				dataLib.ExecuteNonQuery(trans, CommandType.StoredProcedure, sp, prm);

				// The procedure's output overwrites the input, turning 0 into the new profile
				// number for inserts.
				pfNum = Convert.ToInt32(prm[19].Value);

				// Writing back here mutates the caller's row, so it keeps the number even if the
				// transaction later rolls back.
				profileRow["ProfNumb"] = pfNum;
			}
			catch (SqlException sqlErr)
			{
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.SaveQuotationMaster() "
					+ sqlErr.Message, sqlErr);
			}
			catch (System.Exception err)
			{
				throw new Bralerio.AppServices.Exception.Exception(
					"SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.MIDEPreSaleSQLServerDAL.Quotation.SaveQuotationMaster() "
					+ err.Message, err);
			}
		}

		#endregion

	}
}
