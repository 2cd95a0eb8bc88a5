/*
 * Implements IMFDEPreSaleDAL by creating a new Quotation on the shared DataLib for each call and
 * returning its result. Catch blocks rethrow unchanged, and finally only drops the local
 * reference. Scenario IDs are accepted but unused. GetDetailDataCS throws NotSupportedException,
 * GetScenarioDetail returns null, and the duplicate check goes to CommonPreSale.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for QuotationMaster.
	/// </summary>
	public class QuotationMaster : IMFDEPreSaleDAL
	{
		
		#region object (DataLibrary) declaration
		
		/// <summary>
		/// Passed to the Quotation or CommonPreSale created on each call.
		/// </summary>
		private DataLib dataLibrary=null;

		#endregion

		#region Constructor
		public QuotationMaster(DataLib dataLib)
		{
			dataLibrary=dataLib;
		}
		#endregion

		#region IDEMasterDetailExtended Members
		/// <summary>
		/// scenID is ignored; only quotationID reaches Quotation.GetDetailData, so it must be a
		/// boxed Int32 or a DBParameters.
		/// </summary>
		public DataSet GetDetailData(object quotationID, int scenID)
		{
			Quotation quotation = null;

			try
			{
				quotation = new Quotation(this.dataLibrary);
				return(quotation.GetDetailData(quotationID));
			}
			catch
			{
				throw;
			}
			finally
			{
				quotation = null;
			}
		}

		public DataSet GetDetailDataCS(object primaryKey,
			int scenID)
		{
			
			throw new NotSupportedException();
		}

		#endregion

		#region IDEMasterDetail Members
		
		/// <summary>
		/// Returns null for every scenID, so callers must handle a null table.
		/// </summary>
		public DataTable  GetScenarioDetail(int scenID)
		{			
			return null;
		}

		public  DataRow GetMasterRow(object quotationID)			
		{
			Quotation quotation = null;

			try
			{
				quotation = new Quotation(this.dataLibrary);
				return(quotation.GetMasterRow(quotationID));
			}
			catch
			{
				throw;
			}
			finally
			{
				quotation = null;
			}
		}

		public DataTable GetData()			
		{
			Quotation quotation = null;

			try
			{
				quotation = new Quotation(this.dataLibrary);
				return(quotation.GetData());
			}
			catch
			{
				throw;
			}
			finally
			{
				quotation = null;
			}
		}

		public int SaveMasterDetail(DataRow quotationRow, DataSet quotationDetailData)
		{
			Quotation quotation = null;

			try
			{
				quotation = new Quotation(this.dataLibrary);
				return(quotation.SaveMasterDetail(quotationRow, quotationDetailData));
			}
			catch
			{
				throw;
			}
			finally
			{
				quotation = null;
			}
		}

		public bool DeleteMasterDetail(object quotationID)			
		{
			Quotation quotation = null;

			try
			{
				quotation = new Quotation(this.dataLibrary);
				return(quotation.DeleteMasterDetail(quotationID));
			}
			catch
			{
				throw;
			}
			finally
			{
				quotation = null;
			}
		}
		#endregion

		#region IMFDE Member
		/// <summary>
		/// The third argument to CommonPreSale.IsDupQuotation is fixed at 1; quotNumb and quotID
		/// pass through unchanged.
		/// </summary>
		public bool IsDupQuotation(string quotNumb, int quotID)
		{
			CommonPreSale quotation = null;
			try
			{
				quotation = new CommonPreSale(this.dataLibrary);
				return(quotation.IsDupQuotation(quotNumb, quotID, 1));
			}
			catch
			{
				throw;
			}
			finally
			{
				quotation = null;
			}
		}
		#endregion
	}

}// end of namespace
