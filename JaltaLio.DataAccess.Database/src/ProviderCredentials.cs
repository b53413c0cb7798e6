/*
 * Reads provider credential records and related provider details through the shared Client, always
 * with named "?" parameters rather than values built into the SQL text. Table names keep the
 * literal {SharedTablesPrefix} token and are passed to Client exactly as written. GetById fetches
 * one credential row, and GetInitialsById and GetDescriptionById pick single columns out of it.
 * Other queries join Providers to the credentials table to answer supervision questions for a
 * given provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Summary description for ProviderCredentials.
	/// </summary>
	public class ProviderCredentials : DataAccessObject, IProviderCredentials
	{
		#region Public Functions

		/// <summary>
		/// Get all records in {SharedTablesPrefix}ProviderCredentials table.
		/// </summary>
		/// <returns>DataSet</returns>
		public DataSet Get()
		{
			// Returns the whole table by name, with no filtering or ordering applied here.
			return Client.GetDataSetByName("{SharedTablesPrefix}ProviderCredentials");
		}

        /// <summary>
        /// Get Records in {SharedTablesPrefix}ProviderCredentials table against selected Id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>DataRow</returns>
        public DataRow GetById(int id)
        {
            // Matches on the primary key column providerCredentialId, so at most one row is
            // expected.
            string query = @"SELECT * 
                            FROM {SharedTablesPrefix}ProviderCredentials
                            WHERE providerCredentialId = ?Id";

            Dictionary<string, object> Params = new Dictionary<string, object>()
            {
                {"?Id",id}
            };

            // The helper methods below check this result for null and fall back to an empty string
            // in that case.
            return Client.GetDataRow(query, Params);
        }

		/// <summary>
		/// Get the RequireSupervising flag for the specified Id.
		/// </summary>
		/// <param name="nId"></param>
		/// <returns></returns>
		public bool GetRequireSupervisingById(int nId)
		{
			// Reads only the RequireSupervising column, and GetValue<bool> converts it to a bool.
			const string strSql3   = "SELECT RequireSupervising " +
			                         "FROM {SharedTablesPrefix}ProviderCredentials " +
			                         "WHERE providerCredentialId = ?nId";
			var dicParams = new Dictionary<string, object>() { { "?nId", nId } };

			return Client.GetValue<bool>(strSql3, dicParams);
		}

		/// <summary>
		/// Get all records from {SharedTablesPrefix}ProviderCredentials table for the specified provider name.
		/// </summary>
		/// <param name="strProviderName"></param>
		/// <returns>DataRow</returns>
		public DataRow GetWithCredentialsByName(string strProviderName)
		{
			// Each name part is followed by a comma unless it is NULL or empty, and initials come
			// last without a comma. For example, Provider "A", FirstName "B", Middle NULL,
			// LastName "" and initials "C" give "A,B,C". Address works the same way: Address "1
			// Main", City "Town", an empty State and a NULL Zip give "1 Main,Town,".
			const string strSql = @"SELECT p.ProviderId,
                            CONCAT(
                                IF(p.Provider IS NULL OR p.Provider = '', '', CONCAT(p.Provider, ',')),
                                IF(p.FirstName IS NULL OR p.FirstName = '', '', CONCAT(p.FirstName, ',')),
                                IF(p.Middle IS NULL OR p.Middle = '', '', CONCAT(p.Middle, ',')),
                                IF(p.LastName IS NULL OR p.LastName = '', '', CONCAT(p.LastName, ',')),
                                IFNULL(pc.initials,'')
                            ) AS Name,
                            CONCAT(
                                IF(p.Address IS NULL OR p.Address = '', '', CONCAT(p.Address, ',')),
                                IF(p.City IS NULL OR p.City = '', '', CONCAT(p.City, ',')),
                                IF(p.State IS NULL OR p.State = '', '', CONCAT(p.State, ',')),
                                IFNULL(p.Zip,'')
                            ) AS Address,
                            p.Phone
                         FROM providers p 
                         INNER JOIN {SharedTablesPrefix}providercredentials pc ON p.ProviderCredentialId = pc.ProviderCredentialId 
                         WHERE p.Provider =?Provider";
			// The name must equal p.Provider exactly, with no wildcard matching.
			var dicParams = new Dictionary<string, object>()
				                {
					                { "?Provider", strProviderName }
				                };

			return Client.GetDataRow(strSql, dicParams);
		}

		/// <summary>
		/// Provider credentials that select the CanPrescribe permission and the providers
		/// that contain those credentials have to be supervised when signing a note.
		/// </summary>
		/// <param name="nProviderId"></param>
		/// <returns></returns>
		internal bool GetRequireSupervising(int nProviderId)
		{
			// The CanPrescribe column is used directly as a boolean condition, so providers whose
			// credential cannot prescribe produce no row.
			const string query = @"
                SELECT ProviderCredentials.RequireSupervising
                FROM Providers
                    INNER JOIN {SharedTablesPrefix}ProviderCredentials ON (Providers.ProviderCredentialId = ProviderCredentials.ProviderCredentialId)
                WHERE Providers.ProviderId = ?nId
                    AND ProviderCredentials.CanPrescribe";
			// The provider id is bound to ?nId, the same placeholder name
			// GetRequireSupervisingById uses, but here it filters Providers.ProviderId.
			var parmaters = new Dictionary<string, object> { { "?nId", nProviderId } };
			return Client.GetValue<bool>(query, parmaters);
		}

		/// <summary>
		/// Get the supervising provider id of a provider whose credentials can prescribe and require supervising.
		/// </summary>
		/// <param name="nProviderId"></param>
		/// <returns></returns>
		internal int GetSupervisingIdByProviderId(int nProviderId)
		{
			// Both CanPrescribe and RequireSupervising must be true before the provider's
			// SupervisingProviderID is returned.
			const string query = @"
                SELECT Providers.SupervisingProviderID
                FROM Providers
                    INNER JOIN {SharedTablesPrefix}ProviderCredentials ON (Providers.ProviderCredentialId = ProviderCredentials.ProviderCredentialId)
                WHERE Providers.ProviderId = ?nId
                    AND ProviderCredentials.CanPrescribe
                    AND ProviderCredentials.RequireSupervising
                    ";
			var parmaters = new Dictionary<string, object> { { "?nId", nProviderId } };
			return Client.GetValue<int>(query, parmaters);
		}

		/// <summary>
		/// Returns an empty string when no credential row exists. Convert.ToString also turns a
		/// DBNull Initials value into an empty string.
		/// </summary>
		internal string GetInitialsById(int id)
		{
			var dataRow = GetById(id);
			string initial = string.Empty;
			if (dataRow != null)
			{
				initial = Convert.ToString(dataRow["Initials"]);
			}
			return initial;
		}
        /// <summary>
        /// Follows the same lookup and fallback as GetInitialsById, but reads the Description
        /// column.
        /// </summary>
        internal string GetDescriptionById(int id)
        {
            DataRow dataRow = GetById(id);
            string Description = string.Empty;
            if (dataRow != null)
            {
                Description = Convert.ToString(dataRow["Description"]);
            }
            return Description;
        }

        #endregion
    }
}
