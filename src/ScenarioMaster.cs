#region NameSpaces

using System;
using System.Data;
using System.Data.OleDb;

using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

using SQLDAL = System.Data.SqlClient;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;

#endregion 

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    #region ScenarioMasterDAL

    /// <summary>ScenarioMasterDAL</summary>
    public class ScenarioMaster : IDEMasterDetailDALExtended, IDEMasterDetailDAL
    {
         		
        /// <summary>
        /// The shared data library is held for the life of this object and handed to every Scenario
        /// this class creates.
        /// </summary>
        private DataLib dataLibrary = null; 

        /// <summary>Initializes a new instance of the ScenarioMaster class.</summary>
        public ScenarioMaster( DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #region public interface methods

        /// <summary>Look up view data is not provided for scenarios.</summary>
        /// <param name="parameters">Required parameters are 
        /// inventoryID.</param>
        /// <returns>Always null.</returns>
        public DataSet GetLookUpViewData(DBParameters parameters)
        {
            // Callers must expect null here, since scenarios offer no look up view.
            return null;
        }

        /// <summary>Scenario detail data is not validated here.</summary>
        /// <param name="masterDetail">DataSet contains the 
        /// scenario related data.</param>
        /// <returns>Always false.</returns>
        public bool ValidateMasterDetail(DataRow masterDetail)
        {
            // Returning false means every master detail row is reported as not valid by this
            // class.
            return false;
        }
        
	    #endregion

		#region Public Methods

		/// <summary>This function gets data from database 
        /// for Scenario entity.</summary>		
		/// <param name="scenarioID">scenarioID.</param>
		/// <returns>Scenario data.</returns>
		public DataSet GetDetailData(Object scenarioID)
		{
			Scenario scenario = null;
			
			try
			{
                // A new Scenario is built on each call so no state is carried between requests.
                scenario = new Scenario(dataLibrary);
                
				// Exceptions from Scenario reach the caller unchanged, because the catch only
				// rethrows.
				return scenario.GetDetailData(scenarioID);
			}
			catch
			{
				throw;
			}
			finally
			{
				scenario = null;
			}
		}

		/// <summary>This function gets master row of Scenario entity.</summary>		
		/// <param name="scenarioID">scenarioID.</param>
		/// <returns>Scenario master row.</returns>
		public DataRow GetMasterRow(Object scenarioID)
		{
			Scenario scenario = null;
			
			try
			{
                scenario = new Scenario(dataLibrary);
                
				return scenario.GetMasterRow(scenarioID);
			}
			catch
			{
				throw;
			}
			finally
			{
				scenario = null;
			}
		}

		/// <summary>This function saves Scenario data.</summary>
		/// <param name="ScenarioRow">DataRow.</param>
		/// <param name="scenarioperformanceData">DataSet.</param>
		/// <returns>True if saved.</returns>
		public bool SaveMasterDetail(DataRow ScenarioRow, 
            DataSet scenarioperformanceData)
		{
			Scenario scenario = null;
			
			try
			{
                scenario = new Scenario(dataLibrary);

				// Whether the master row and the detail rows are saved together is left to
				// Scenario; this class only passes both on.
				return scenario.SaveMasterDetail(ScenarioRow, 
					scenarioperformanceData);
			}
			catch (Bralerio.AppServices.Exception.Exception)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				scenario = null;
			}
		}

		/// <summary>This method takes searching criterias 
		/// and returns the ids.</summary>		
		/// <param name="sortColumn">what to sort the data.</param>
		/// <returns>DataTable.</returns>
		public DataTable GetMasterKeyData(string sortColumn)
		{
			Scenario scenario = null;
			
			try
			{
                scenario = new Scenario(dataLibrary);

				// The sort column is passed through as given and is not checked here.
				return scenario.GetMasterKeyData(sortColumn);
			}
			catch
			{
				throw;
			}
			finally
			{
				scenario = null;
			}
		}

		/// <summary>This function deletes Scenario data.</summary>
		/// <remarks>This function deletes a particular 
        /// Scenario data.</remarks>
		/// <returns>True if deleted.</returns>
		public bool DeleteMasterDetail(Object scenarioID)
		{
			Scenario scenario = null;
			
			try
			{
                scenario = new Scenario(dataLibrary);

				// The return value from Scenario is passed back as it stands, so true means
				// whatever Scenario reports.
				return scenario.DeleteMasterDetail(scenarioID);
			}
			catch
			{
				throw;
			}
			finally
			{
				scenario = null;
			}
		}
		#endregion
    }

    #endregion
}
