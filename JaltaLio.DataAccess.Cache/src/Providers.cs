/*
 * Extension methods over the cached provider rows of an IProviders source. They shape those rows
 * into DataSet or DataTable results for list views and combo boxes, and read single values looked
 * up by id, name, user id, appointment resource id or NPI. Every method reads
 * obj.GetCacheDataRows() or obj.GetCacheDataTable(). A few also join with the ProviderCredentials
 * and Users caches reached through obj.Client, matching on ids converted to int. List queries sort
 * by the Provider column, and scalar lookups fall back to an empty string, 0 or false when no row
 * matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;


namespace JaltaLio.DataAccess.Cache
{
	public static class Providers
	{
		#region Query Defaults
		/// <summary>
		/// Lists every provider, disabled ones included, sorted by name, with its identifiers and
		/// the Disabled flag for display.
		/// </summary>
		public static DataSet GetForListView(this IProviders obj)
		{
			return DataAccessCacheExtensions.ToDataSet(from row in obj.GetCacheDataRows().OrderBy(row => row["Provider"])
                                                       select new
                                                       {
                                                           ProviderId = Convert.ToInt32(row["ProviderId"]),
                                                           Provider = Convert.ToString(row["Provider"]),
		                                                   License = Convert.ToString(row["License"]),
														   External_Id = Convert.ToString(row["External_Id"]),
														   Disabled = Convert.ToBoolean(row["Disabled"]),
														   Npi = Convert.ToString(row["Npi"]),
														   Dea = Convert.ToString(row["Dea"]),
														   Upin = Convert.ToString(row["Upin"])
													   });
		}

		/// <summary>
		/// Only enabled providers appear here, reduced to id and name for a selection list.
		/// </summary>
		public static DataSet GetForSelectListView(this IProviders obj)
		{
			return DataAccessCacheExtensions.ToDataSet(from row in obj.GetCacheDataRows().Where(row => Convert.ToBoolean(row["Disabled"]) == false).OrderBy(row => row["Provider"])
                                                       select new
                                                       {
                                                           ProviderId = Convert.ToInt32(row["ProviderId"]),
                                                           Provider = Convert.ToString(row["Provider"])
                                                       });
		}

		/// <summary>
		/// With bIncludeDisabled true, the default, every provider is kept. With false, disabled
		/// providers are dropped except the one whose id equals nSelectedId, so a saved selection
		/// of a disabled provider can still be shown. For example, false with nSelectedId 7 keeps
		/// all enabled rows plus provider 7 even if it is disabled.
		/// </summary>
		public static DataSet GetForComboBox(this IProviders obj, bool bIncludeDisabled = true, int nSelectedId = 0)
		{
			return DataAccessCacheExtensions.ToDataSet(from row in obj.GetCacheDataRows().Where(row => (bIncludeDisabled || Convert.ToBoolean(row["Disabled"]) == false || Convert.ToInt32(row["ProviderId"]) == nSelectedId)).OrderBy(row => row["Provider"])
                                                       select new
                                                       {
                                                           ProviderId = Convert.ToInt32(row["ProviderId"]),
                                                           Provider = Convert.ToString(row["Provider"])
                                                       });
		}

        /// <summary>
        /// Inner joins each provider to its credential row and its user row, so a provider lacking
        /// either match is left out. A provider is kept only when its credential can prescribe, its
        /// last name, first name and NPI are non-empty (DBNull converts to an empty string) and the
        /// linked user is not disabled. The provider's own Disabled flag is returned but not
        /// filtered on; RequireSupervising comes from the credential and SPR from the provider row.
        /// </summary>
        public static DataTable GetForComboBoxNewPrescription(this IProviders obj)
        {
            return DataAccessCacheExtensions.ToDataTable(
                (from providers in obj.GetCacheDataRows()
                join providerCredentials in obj.Client.ProviderCredentials.GetCacheDataRows() on Convert.ToInt32(providers["ProviderCredentialId"]) equals Convert.ToInt32(providerCredentials["ProviderCredentialId"])
                join users in obj.Client.Users.GetCacheDataRows() on Convert.ToInt32(providers["UserId"]) equals Convert.ToInt32(users["UserId"])

                    where (Convert.ToBoolean(providerCredentials["CanPrescribe"])
                            && Convert.ToString(providers["lastname"]) != ""
                            && Convert.ToString(providers["firstname"]) != ""
                            && Convert.ToString(providers["npi"]) != ""
                            && Convert.ToBoolean(users["Disabled"]) == false)

                    orderby providers["Provider"]
                    select new
                            {
                                ProviderId = Convert.ToInt32(providers["ProviderId"]),
                                Provider = Convert.ToString(providers["provider"]),
                                Disabled = Convert.ToBoolean(providers["Disabled"]),
                                FirstName = Convert.ToString(providers["firstname"]),
                                Middle = Convert.ToString(providers["middle"]),
                                LastName = Convert.ToString(providers["lastname"]),
                                NPI = Convert.ToString(providers["npi"]),
                                DEA = Convert.ToString(providers["DEA"]),
                                RequireSupervising = Convert.ToBoolean(providerCredentials["RequireSupervising"]),
                                SPR = Convert.ToBoolean(providers["SupervisingProviderRequired"])
                            }));
        }

        /// <summary>
        /// Keeps enabled providers linked to a user (UserId above 0), pairing each user id with the
        /// provider's name and id.
        /// </summary>
        public static DataSet GetUserIdAndProviderForComboBox(this IProviders obj)
        {
			return DataAccessCacheExtensions.ToDataSet(from row in obj.GetCacheDataRows()
                                                       .Where(row => (Convert.ToInt32(row["UserId"]) > 0 && Convert.ToBoolean(row["Disabled"]) == false)).OrderBy(row => row["Provider"])
                                                       select new
                                                       {
                                                           UserId = Convert.ToInt32(row["UserId"]),
                                                           Provider = Convert.ToString(row["Provider"]),
														   ProviderId = Convert.ToInt32(row["ProviderId"])
													   });
        }

		/// <summary>
		/// Selects enabled providers flagged for RampSync that have a non-empty NPI and name and
		/// whose ProviderCredentialId is one of the two fixed values in the filter.
		/// </summary>
		public static DataSet GetRampInfo(this IProviders obj)
		{
			return DataAccessCacheExtensions.ToDataSet(from row in obj.GetCacheDataRows().Where(row => (Convert.ToBoolean(row["Disabled"]) == false) && (Convert.ToBoolean(row["RampSync"])) && (Convert.ToString(row["Npi"]) != "") && (Convert.ToString(row["Provider"]) != "") && ((Convert.ToInt32(row["ProviderCredentialId"]) == 13) || (Convert.ToInt32(row["ProviderCredentialId"]) == 20))).OrderBy(row => row["Provider"])
                                                       select new
                                                       {
                                                           ProviderId = Convert.ToInt32(row["ProviderId"]),
														   NPI = Convert.ToString(row["Npi"]),
														   Provider = Convert.ToString(row["Provider"]),
														   LastName = Convert.ToString(row["LastName"]),
														   FirstName = Convert.ToString(row["FirstName"]),
														   Middle = Convert.ToString(row["Middle"])
													   });
		}

		/// <summary>
		/// Returns the full rows, disabled ones included, for every provider tied to nUserId,
		/// whereas GetByUserId returns only the first enabled match.
		/// </summary>
		public static DataTable GetTableByUserId(this IProviders obj, int nUserId)
		{
			return DataAccessCacheExtensions.ToDataTable(from row in obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["UserId"]) == nUserId).OrderBy(row => row["Provider"])
                                                         select row);
		}

		/// <summary>
		/// A null include list applies no inclusion filter and a null exclude list applies no
		/// exclusion, while disabled providers are always dropped. For example, include null with
		/// exclude [3] yields every enabled provider except id 3, while an empty include list
		/// yields no rows.
		/// </summary>
		public static DataTable GetByIds(this IProviders obj, List<int> nIdsToInclude, List<int> nIdsToExclude)
		{
			return DataAccessCacheExtensions.ToDataTable(from row in obj.GetCacheDataRows().Where(row => (nIdsToInclude == null || nIdsToInclude.Contains(Convert.ToInt32(row["ProviderId"]))) && (nIdsToExclude == null || nIdsToExclude.Contains(Convert.ToInt32(row["ProviderId"])) == false) && Convert.ToBoolean(row["Disabled"]) == false).OrderBy(row => row["Provider"])
                                                         select row);
		}

		/// <summary>
		/// nIds must be non-null, since Contains is called on it for each row. Only enabled
		/// providers whose id is in the list are returned, with ProviderId projected as a string.
		/// </summary>
		public static DataSet GetDataSetByIds(this IProviders obj, List<int> nIds)
		{
			return DataAccessCacheExtensions.ToDataSet(from row in obj.GetCacheDataRows().Where(row => Convert.ToBoolean(row["Disabled"]) == false && nIds.Contains(Convert.ToInt32(row["ProviderId"]))).OrderBy(row => row["Provider"])
													   select new
													   {
														   ProviderId = Convert.ToString(row["ProviderId"]),
														   Provider = Convert.ToString(row["Provider"])
													   });
		}
        #endregion


		/// <summary>
		/// DataRowCollection.Find searches the table's primary key, so the cached table needs one
		/// on the provider id. A null or empty cache returns null without calling Find, and an id
		/// with no row also yields null. The getters below build on this and substitute a default
		/// when it returns null.
		/// </summary>
		public static DataRow GetById(this IProviders obj, int id)
		{
			DataTable dtData = obj.GetCacheDataTable();
			
			if(dtData != null && dtData.Rows.Count > 0)
				return dtData.Rows.Find(id);
			
			return null;
		}

        #region Row Value Queries
		/// <summary>
		/// Returns an empty string when no provider has this id; the Npi and License getters follow
		/// the same pattern.
		/// </summary>
		public static string GetNameById(this IProviders obj, int id)
		{
			var row = obj.GetById(id);
			
			if(row != null) return Convert.ToString(row["Provider"]);

			return "";
		}

		public static string GetNpiById(this IProviders obj, int id)
		{
			var row = obj.GetById(id);

			if(row != null) return Convert.ToString(row["Npi"]);

			return "";
		}

		public static string GetLicenseById(this IProviders obj, int id)
		{
			var row = obj.GetById(id);

			if(row != null) return Convert.ToString(row["License"]);

			return "";
		}

		/// <summary>
		/// Gives 0 for an unknown id, so a missing provider looks the same as a stored 0; the other
		/// integer getters share this fallback.
		/// </summary>
		public static int GetApptResourceIdById(this IProviders obj, int id)
		{
			var row = obj.GetById(id);

			if(row != null) return Convert.ToInt32(row["ApptResourceId"]);

			return 0;
		}

        /// <summary>
        /// Cast&lt;int&gt; unboxes each element, so the ArrayList must hold only boxed ints, or
        /// InvalidCastException is thrown while the list is built.
        /// </summary>
        public static List<int> GetApptResourceIdsByIds(this IProviders obj, ArrayList nProviderIds)
        {
            return obj.GetApptResourceIdsByIds(nProviderIds.Cast<int>().ToList());
        }

        /// <summary>
        /// Results follow cache row order rather than the order of nProviderIds. Ids with no row
        /// contribute nothing, and a repeated input id does not repeat its output entry.
        /// </summary>
        public static List<int> GetApptResourceIdsByIds(this IProviders obj, List<int> nProviderIds)
        {
            return (from row in obj.GetCacheDataRows().Where(row => nProviderIds.Contains(Convert.ToInt32(row["ProviderId"])))
                    select Convert.ToInt32(row["ApptResourceId"])).ToList();
        }

		public static int GetUserIdById(this IProviders obj, int id)
		{
			var row = obj.GetById(id);

			if(row != null) return Convert.ToInt32(row["UserId"]);

			return 0;
		}

		public static int GetEnsAccountIdById(this IProviders obj, int id)
		{
			var row = obj.GetById(id);

			if(row != null) return Convert.ToInt32(row["EnsAccountId"]);

			return 0;
		}

		public static int GetDocumentHeaderIdById(this IProviders obj, int id)
		{
			var row = obj.GetById(id);

			if(row != null) return Convert.ToInt32(row["DocumentHeaderId"]);

			return 0;
		}

		/// <summary>
		/// Reads the provider's own SupervisingProviderRequired flag, false for an unknown id,
		/// whereas GetRequiresSupervisingById reads the credential's RequireSupervising flag.
		/// </summary>
		public static bool GetSupervisingProviderRequiredById(this IProviders obj, int id)
		{
			var row = obj.GetById(id);

			if(row != null) return Convert.ToBoolean(row["SupervisingProviderRequired"]);

			return false;
		}

		/// <summary>
		/// Uses an exact, case-sensitive match on the Provider column, and the first match in cache
		/// row order wins. Disabled rows count unless bIncludeDisabled is false. Returns null when
		/// nothing matches, which the ByName getters turn into 0.
		/// </summary>
		public static DataRow GetByName(this IProviders obj, string name, bool bIncludeDisabled = true)
		{
			return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Provider"]) == name && (bIncludeDisabled || Convert.ToBoolean(row["Disabled"]) == false)).FirstOrDefault();
		}

		public static int GetIdByName(this IProviders obj, string name, bool bIncludeDisabled = true)
		{
			var row = obj.GetByName(name, bIncludeDisabled);
			
			if(row != null) return Convert.ToInt32(row["ProviderId"]);

			return 0;
		}

		public static int GetUserIdByName(this IProviders obj, string name, bool bIncludeDisabled = true)
		{
			var row = obj.GetByName(name, bIncludeDisabled);

			if(row != null) return Convert.ToInt32(row["UserId"]);

			return 0;
		}

		public static int GetApptResourceIdByName(this IProviders obj, string name, bool bIncludeDisabled = true)
		{
			var row = obj.GetByName(name, bIncludeDisabled);

			if(row != null) return Convert.ToInt32(row["ApptResourceId"]);

			return 0;
		}

		/// <summary>
		/// Joins the provider to its credential and reads RequireSupervising only when that
		/// credential can prescribe. FirstOrDefault on the bool sequence makes an unknown id, a
		/// missing credential row or a non-prescribing credential all return false.
		/// </summary>
		public static bool GetRequiresSupervisingById(this IProviders obj, int nId)
		{
			return (from pair in obj.GetCacheDataRows()
			                       .Join(
			                             obj.Client.ProviderCredentials.GetCacheDataRows(),
			                             row => Convert.ToInt32(row["ProviderCredentialId"]),
			                             rowCredentials => Convert.ToInt32(rowCredentials["ProviderCredentialId"]),
			                             (row, rowCredentials) => new {row, rowCredentials})
				    where (Convert.ToInt32(pair.row["ProviderId"]) == nId) && Convert.ToBoolean(pair.rowCredentials["CanPrescribe"])
				    select Convert.ToBoolean(pair.rowCredentials["RequireSupervising"])).FirstOrDefault();
		}

		/// <summary>
		/// Returns SupervisingProviderID only when the credential can prescribe and also requires
		/// supervising; in every other case, including an unknown id, FirstOrDefault yields 0.
		/// </summary>
		public static int GetSupervisingProviderIdById(this IProviders obj, int nId)
		{
			return (from pair in obj.GetCacheDataRows()
			                       .Join(
			                             obj.Client.ProviderCredentials.GetCacheDataRows(),
			                             row => Convert.ToInt32(row["ProviderCredentialId"]),
			                             rowCredentials => Convert.ToInt32(rowCredentials["ProviderCredentialId"]),
			                             (row, rowCredentials) => new {row, rowCredentials})
				    where (Convert.ToInt32(pair.row["ProviderId"]) == nId) && Convert.ToBoolean(pair.rowCredentials["CanPrescribe"]) && Convert.ToBoolean(pair.rowCredentials["RequireSupervising"])
				    select Convert.ToInt32(pair.row["SupervisingProviderID"])).FirstOrDefault();
		}

		/// <summary>
		/// Only enabled providers match, so a user whose provider is disabled gets null here and 0
		/// from GetIdByUserId.
		/// </summary>
		public static DataRow GetByUserId(this IProviders obj, int nUserId)
		{
			return obj.GetCacheDataRows().Where(row => (Convert.ToInt32(row["UserId"]) == nUserId) && (Convert.ToBoolean(row["Disabled"]) == false)).FirstOrDefault();
		}

		public static int GetIdByUserId(this IProviders obj, int nUserId)
		{
			var row = obj.GetByUserId(nUserId);
			
			if(row != null) return Convert.ToInt32(row["ProviderId"]);

			return 0;
		}

		/// <summary>
		/// Disabled providers are not filtered out; the first row in cache order with this
		/// appointment resource id is returned, or null.
		/// </summary>
		public static DataRow GetByApptResourceId(this IProviders obj, int nApptResourceId)
		{
			return obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["ApptResourceId"]) == nApptResourceId).FirstOrDefault();
		}

		public static int GetIdByApptResourceId(this IProviders obj, int nApptResourceId)
		{
			var row = obj.GetByApptResourceId(nApptResourceId);

			if(row != null) return Convert.ToInt32(row["ProviderId"]);

			return 0;
		}

		public static string GetNameByApptResourceIdCache(this IProviders obj, int nApptResourceId)
		{
			var row = obj.GetByApptResourceId(nApptResourceId);
			
			if(row != null) return Convert.ToString(row["Provider"]);

			return "";
		}

		/// <summary>
		/// Rows with an empty NPI are skipped, DBNull ones included since Convert.ToString turns
		/// them into empty strings, so passing an empty string never matches.
		/// </summary>
		public static DataRow GetByNpi(this IProviders obj, string strNpi)
		{
			return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Npi"]) != "" && Convert.ToString(row["Npi"]) == strNpi).FirstOrDefault();
		}

		public static int GetIdByNpi(this IProviders obj, string strNpi)
		{
			var row = obj.GetByNpi(strNpi);
			
			if(row != null) return Convert.ToInt32(row["ProviderId"]);

			return 0;
		}

		/// <summary>
		/// True when no other provider has this exact name. The row with nProviderId is ignored so
		/// an edited provider may keep its own name, while disabled providers still count as
		/// conflicts.
		/// </summary>
		public static bool IsUniqueByName(this IProviders obj, string strProviderName, int nProviderId)
		{
			return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Provider"]) == strProviderName && Convert.ToInt32(row["ProviderId"]) != nProviderId).FirstOrDefault() == null;
		}
        #endregion
	}
}
