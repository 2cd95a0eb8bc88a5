using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for QuotationMasterMI.
	/// </summary>
	public class QuotationMasterMI : IMIDEPreSaleDALMI
	{
		#region Object Declaration Part
		private DataLib dataLib = null;
		#endregion
		
		#region Constructor
		/// <summary>
		/// With this constructor dataLib stays null, and every method below fails until the other
		/// constructor is used.
		/// </summary>
		public QuotationMasterMI()
		{
		}
		public QuotationMasterMI(DataLib dataLibrary)
		{
			dataLib = dataLibrary;
		}
		#endregion
		
		#region GetData
		/// <summary>
		/// No try/finally wrapper here; exceptions from QuotationMI reach the caller unchanged.
		/// </summary>
		public DataTable GetData()			
		{
			QuotationMI quotation = new QuotationMI(dataLib);
			return(quotation.GetData());
		}
		#endregion
		
		#region GetMasterRow
		public DataRow GetMasterRow(object quotationID)			
		{
			QuotationMI quotation = new QuotationMI(dataLib);
			return(quotation.GetMasterRow(quotationID));
		}
		#endregion
		
		#region GetDetailData
		/// <summary>
		/// Unlike QuotationMaster, this takes no scenario ID; the profile ID is passed straight on
		/// and must convert to Int32.
		/// </summary>
		public DataSet GetDetailData(object quotationID)
		{
			QuotationMI quotation = new QuotationMI(dataLib);
			return(quotation.GetDetailData(quotationID));
		}
		#endregion
		
		#region SaveMasterDetail
		public int SaveMasterDetail(DataRow quotationRow, DataSet quotationDetailData)
		{
			QuotationMI quotation = new QuotationMI(dataLib);
			return(quotation.SaveMasterDetail(quotationRow,
				quotationDetailData));
		}
		#endregion

		#region DeleteMasterDetail
		public bool DeleteMasterDetail(object quotationID)			
		{
			QuotationMI quotation = new QuotationMI(dataLib);
			return(quotation.DeleteMasterDetail(quotationID));
		}
		#endregion
	}// End of MIMF class
}// end of namespace
