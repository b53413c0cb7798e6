using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Summary description for ProviderRelationships.
	/// </summary>
	public class ProviderRelationships : DataAccessObject, IProviderRelationships
	{
		#region Public Functions

		/// <summary>
		/// Get all records in ProviderRelationships table.
		/// </summary>
		/// <returns>DataSet</returns>
		public DataSet Get()
		{
			return Client.GetDataSetByName("ProviderRelationships");
		}

		/// <summary>
		/// Get the ProviderRelationship from ProviderRelationships table.
		/// </summary>
		/// <returns>DataSet</returns>
		public DataSet GetProviderRelationship()
		{
			// Returns only the relationship names, disabled ones included, since there is no
			// filter on Disabled.
			const string strSql = @"SELECT ProviderRelationship FROM ProviderRelationships";

			return Client.GetDataSet(strSql);
		}

		/// <summary>
		/// Insert records in ProviderRelationships table.
		/// </summary>
		/// <param name="strProviderRelationship"></param>
		/// <param name="bDisabled"></param>
		/// <returns>int</returns>
		public int Insert(string strProviderRelationship, bool bDisabled)
		{
			const string strSql = @"INSERT INTO ProviderRelationships (ProviderRelationship, Disabled) VALUES (?providerrelationship,?disabled)";
			var dicParams        = new Dictionary<string, object>()
				                     {
					                     { "?providerrelationship", strProviderRelationship },
					                     { "?disabled", bDisabled }
				                     };
				                     
			// The cached "ProviderRelationships" dataset is refreshed and the external cache entry
			// cleared after the write, so readers of Get() see the new row; skipping either leaves
			// stale lists.
			int id               = Client.Execute(strSql, dicParams);
			Client.DataSetCaching.Update("ProviderRelationships");
			// CacheClient may be absent, so clearing it is optional; DataSetCaching is always
			// updated.
			Client.CacheClient?.ClearCache("ProviderRelationships");
			return id;
		}

		/// <summary>
		/// Update ProviderRelationships table.
		/// </summary>
		/// <param name="nProviderRelationshipID"></param>
		/// <param name="strProviderRelationship"></param>
		/// <param name="bDisabled"></param>
		public void Update(int nProviderRelationshipID, string strProviderRelationship, bool bDisabled)
		{
			const string strSql = @"UPDATE ProviderRelationships SET ProviderRelationship=?providerrelationship, Disabled=?disabled WHERE ProviderRelationshipID=?providerrelationshipid";
			var dicParams        = new Dictionary<string, object>()
				                     {
					                     { "?providerrelationship", strProviderRelationship },
					                     { "?disabled", bDisabled },
					                     { "?providerrelationshipid", nProviderRelationshipID }
				                     };
				                     
			// Both caches are refreshed here too; an id that matches no row still triggers the
			// refresh.
			Client.Execute(strSql, dicParams);
			Client.DataSetCaching.Update("ProviderRelationships");
			Client.CacheClient?.ClearCache("ProviderRelationships");
		}
		
		/// <summary>
		/// Return the ProviderRelationship list.
		/// </summary>
		/// <returns>List of string</returns>
		public List<string> GetProviderRelationshipList()
		{
			// Same query as GetProviderRelationship, returned as a list of strings; disabled
			// relationships are included.
			const string query = @"SELECT ProviderRelationship FROM ProviderRelationships";

			return Client.GetList<string>(query);
		}
		#endregion
	}
}
