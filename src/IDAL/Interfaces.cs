using System.Data;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.IDAL.VMGold
{
	/// <summary>Master-detail data access of an entity.</summary>
	public interface IDEMasterDetailDAL
	{
		DataSet GetDetailData(object primaryKey);
		DataRow GetMasterRow(object primaryKey);
		bool SaveMasterDetail(DataRow masterRow, DataSet detailData);
		DataTable GetMasterKeyData(string sortColumn);
		bool DeleteMasterDetail(object primaryKey);
	}

	/// <summary>Look-up view and validation of a master-detail entity.</summary>
	public interface IDEMasterDetailDALExtended
	{
		DataSet GetLookUpViewData(DBParameters parameters);
		bool ValidateMasterDetail(DataRow masterDetail);
	}
}

namespace Bralerio.AppServices.DataAccess.IDAL.VMGold.MF
{
	/// <summary>Pre-sale data access; its classes share no member.</summary>
	public interface IMFDEPreSaleDAL
	{
	}

	/// <summary>Goal planning data access.</summary>
	public interface IMFGoalDetailsDAL
	{
		DataSet GetDetailData(object quotationID, int scenID);
		DataSet GetDetailDataCS(object quotationID, int scenID);
		int SaveMasterDetail(DataRow quotationRow, DataSet quotationDetailData);
		int SaveUltraTarangPlanMast(DataRow quotationRow, DataSet quotationDetailData);
		DataSet GetUltraDetailData(object quotationID);
		int SaveUserRiskProfileDetail(object membID, int riskID);
	}

	/// <summary>Insurance pre-sale data access.</summary>
	public interface IMIDEPreSaleDALMI
	{
		DataTable GetData();
		DataRow GetMasterRow(object quotationID);
		DataSet GetDetailData(object quotationID);
		int SaveMasterDetail(DataRow quotationRow, DataSet quotationDetailData);
		bool DeleteMasterDetail(object quotationID);
	}

	/// <summary>Miscellaneous data access.</summary>
	public interface IMFMiscellaneousDAL
	{
		bool SaveData(DataSet detailData);
		DataSet GetDetailData(object filterBy);
		DataTable GetData(object filterBy);
		DataSet ProcessData(object filterBy, string methodName);
	}

	/// <summary>Miscellaneous data access that saves a single table.</summary>
	public interface IMFMiscellaneousDALExtended
	{
		bool SaveData(DataTable detailData);
	}
}
