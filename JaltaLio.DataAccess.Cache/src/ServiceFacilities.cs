/*
 * Extension queries over the cached service-facility rows that feed list views, combo boxes and
 * single-value lookups. Many methods read the rows through GetCacheDataRows, filter on the
 * Disabled and Inventory flags, sort by Name and project a few columns into anonymous objects that
 * ToDataSet returns as a DataSet. The short-form GetById instead loads the cached DataTable and
 * searches it by primary key, and the single-field getters build on it, returning "" or 0 for
 * unknown ids. Two methods join these rows with the GlobalSettings cache reached through
 * obj.Client to resolve the default facility.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ServiceFacilities
    {
        public static DataSet GetForListView(this IServiceFacilities obj)
        {
			// Includes disabled facilities and exposes the Disabled flag. CityState joins city and
			// state with one space, so a blank state leaves a trailing space.
			return DataAccessCacheExtensions.ToDataSet(DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["Name"]).ThenBy(row => row["City"]).ThenBy(row => row["State"]).Select(row => new
			{
				ServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]),
				Name = Convert.ToString(row["Name"]),
				LocationCode = Convert.ToString(row["LocationCode"]),
				CityState = string.Format("{0} {1}", row["City"], row["State"]),
				External_Id = Convert.ToString(row["External_Id"]),
				Disabled = Convert.ToBoolean(row["Disabled"]),
				SyncToMyApptNow = Convert.ToBoolean(row["SyncToMyApptNow"]),
				CPLAccountNumber = Convert.ToString(row["CPLAccountNumber"])
			}));
        }

		public static DataSet GetForListViewSelect(this IServiceFacilities obj, bool bIncludeDisabled = false, List<int> nIdsToInclude = null, List<int> nIdsToExclude = null)
		{
			// A null include list means no include filter, while an empty one matches nothing. An
			// id in both lists is excluded, since every condition must hold.
			return DataAccessCacheExtensions.ToDataSet(DataAccessCacheObject.GetCacheDataRows(obj).Where(row => (bIncludeDisabled || !Convert.ToBoolean(row["Disabled"])) && (nIdsToInclude == null || nIdsToInclude.Contains(Convert.ToInt32(row["ServiceFacilityId"]))) && (nIdsToExclude == null || !nIdsToExclude.Contains(Convert.ToInt32(row["ServiceFacilityId"])))).OrderBy(row => row["Name"]).Select(row => new
			{
				ServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]),
				Name = Convert.ToString(row["Name"])
			}));
		}

		public static DataSet GetForListViewMyAppointmentNow(this IServiceFacilities obj)
		{
			// The condition reduces to "enabled, or flagged SyncToMyApptNow", so disabled
			// facilities still appear when marked for sync.
			return DataAccessCacheExtensions.ToDataSet(DataAccessCacheObject.GetCacheDataRows(obj).Where(row => (!Convert.ToBoolean(row["Disabled"]) || (Convert.ToBoolean(row["Disabled"]) && Convert.ToBoolean(row["SyncToMyApptNow"])))).OrderBy(row => row["Name"]).Select(row => new
			{
				ServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]),
				Name = Convert.ToString(row["Name"]),
				SyncToMyApptNow = Convert.ToBoolean(row["SyncToMyApptNow"])
			}));
		}

		public static DataSet GetForListViewInventory(this IServiceFacilities obj)
		{
			// Only the Inventory flag is checked, so disabled inventory facilities are listed too.
			return DataAccessCacheExtensions.ToDataSet(DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToBoolean(row["Inventory"])).OrderBy(row => row["Name"]).Select(row => new
			{
				ServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]),
				Name = Convert.ToString(row["Name"])
			}));
		}

		public static DataSet GetByIds(this IServiceFacilities obj, List<int> nIds)
		{
			// Returns only enabled facilities whose id is in nIds; ids that are absent or disabled
			// are omitted without notice.
			return DataAccessCacheExtensions.ToDataSet(from row in DataAccessCacheObject.GetCacheDataRows(obj)
				where !Convert.ToBoolean(row["Disabled"]) && nIds.Contains(Convert.ToInt32(row["ServiceFacilityId"]))
				orderby row["Name"]
				select new
				{
					// The id is projected as a string here, unlike the integer id the other
					// methods produce, so readers of this DataSet get text.
					ServiceFacilityId = Convert.ToString(row["ServiceFacilityId"]),
					Name = Convert.ToString(row["Name"])
				});
		}

		public static DataSet GetAllForComboBox(this IServiceFacilities obj)
		{
			// Lists every cached facility, including disabled ones, and carries the Disabled flag
			// for the caller.
			return DataAccessCacheExtensions.ToDataSet(DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["Name"]).Select(row => new
			{
				ServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]),
				Name = Convert.ToString(row["Name"]),
				Disabled = Convert.ToBoolean(row["Disabled"])
			}));
		}

		public static DataSet GetForComboBox(this IServiceFacilities obj, bool bIncludeDisabled = false, int nSelectedId = 0)
		{
			// A disabled facility still appears when it is the selected id, which keeps an
			// existing selection visible. For example, disabled facility 5 with nSelectedId 5 is
			// kept. The default 0 matches only a row whose id is 0.
			return DataAccessCacheExtensions.ToDataSet(DataAccessCacheObject.GetCacheDataRows(obj).Where(row => bIncludeDisabled || !Convert.ToBoolean(row["Disabled"]) || Convert.ToInt32(row["ServiceFacilityId"]) == nSelectedId).OrderBy(row => row["Name"]).Select(row => new
			{
				ServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]),
				Name = Convert.ToString(row["Name"])
			}));
		}

		public static DataSet GetForComboBoxForNewPrescription(this IServiceFacilities obj)
		{
			// All seven contact fields must be non-blank, while country and zip4 may be blank.
			// Convert.ToString turns DBNull into an empty string, so null columns also exclude the
			// row.
			return DataAccessCacheExtensions.ToDataSet(DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"]) && Convert.ToString(row["name"]) != "" && Convert.ToString(row["address"]) != "" && Convert.ToString(row["city"]) != "" && Convert.ToString(row["state"]) != "" && Convert.ToString(row["zip"]) != "" && Convert.ToString(row["phone"]) != "" && Convert.ToString(row["fax"]) != "").OrderBy(row => row["Name"]).Select(row => new
			{
				ServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]),
				Name = Convert.ToString(row["Name"]),
				Address = Convert.ToString(row["address"]),
				City = Convert.ToString(row["city"]),
				State = Convert.ToString(row["state"]),
				Country = Convert.ToString(row["country"]),
				Zip = Convert.ToString(row["zip"]),
				Zip4 = Convert.ToString(row["zip4"]),
				Phone = Convert.ToString(row["phone"]),
				Fax = Convert.ToString(row["fax"])
			}));
		}

		public static DataSet GetForComboBoxInventory(this IServiceFacilities obj, List<int> nIdsToExclude = null)
		{
			// Requires the facility to be both enabled and marked Inventory. When nIdsToExclude is
			// supplied, the listed ids are dropped.
			return DataAccessCacheExtensions.ToDataSet(DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"]) && Convert.ToBoolean(row["Inventory"]) && (nIdsToExclude == null || !nIdsToExclude.Contains(Convert.ToInt32(row["ServiceFacilityId"])))).OrderBy(row => row["Name"]).Select(row => new
			{
				ServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]),
				Name = Convert.ToString(row["Name"])
			}));
		}

		/// <summary>
		/// One-argument calls such as obj.GetById(id) bind to this overload rather than the
		/// three-parameter one, because C# prefers the candidate that needs no default arguments.
		/// </summary>
		public static DataRow GetById(this IServiceFacilities obj, int id)
		{
			DataTable cacheDataTable = DataAccessCacheObject.GetCacheDataTable(obj);

			// Rows.Find searches by primary key, so the cached table must have one or Find throws.
			// A null or empty table short-circuits to null.
			return cacheDataTable != null && cacheDataTable.Rows.Count > 0 ? cacheDataTable.Rows.Find(id) : null;
		}

		public static string GetNameById(this IServiceFacilities obj, int id)
		{
			// These single-field getters use the primary-key GetById and return "" or 0 when the
			// id is not cached. Callers cannot tell that result from a stored empty or zero value.
			DataRow serviceFacility = obj.GetById(id);

			return serviceFacility != null ? Convert.ToString(serviceFacility["Name"]) : "";
		}

		public static string GetNpiNumberById(this IServiceFacilities obj, int id)
		{
			DataRow serviceFacility = obj.GetById(id);

			return serviceFacility != null ? Convert.ToString(serviceFacility["NpiNumber"]) : "";
		}

		public static string GetTaxIdById(this IServiceFacilities obj, int id)
		{
			DataRow serviceFacility = obj.GetById(id);

			return serviceFacility != null ? Convert.ToString(serviceFacility["TaxId"]) : "";
		}

		public static int GetEnsAccountIdById(this IServiceFacilities obj, int id)
		{
			DataRow serviceFacility = obj.GetById(id);

			// Convert.ToInt32 throws on DBNull, so a found row with a null value raises an
			// exception rather than returning 0.
			return serviceFacility != null ? Convert.ToInt32(serviceFacility["EnsAccountId"]) : 0;
		}

		public static int GetDocumentHeaderIdById(this IServiceFacilities obj, int id)
		{
			DataRow serviceFacility = obj.GetById(id);

			return serviceFacility != null ? Convert.ToInt32(serviceFacility["DocumentHeaderId"]) : 0;
		}
		public static int GetPlaceOfServiceIdById(this IServiceFacilities obj, int id)
		{
			DataRow serviceFacility = obj.GetById(id);

			return serviceFacility != null ? Convert.ToInt32(serviceFacility["PlaceOfServiceId"]) : 0;
		}
		public static int GetAssistantFeeTypeById(this IServiceFacilities obj, int id)
		{
			DataRow serviceFacility = obj.GetById(id);

			return serviceFacility != null ? Convert.ToInt32(serviceFacility["AssistantFeeType"]) : 0;
		}

        public static List<int> GetIdsNonDisabled(this IServiceFacilities obj)
        {
            // Ids come back in facility-name order, not id order.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Name"]).Select(row => Convert.ToInt32(row["ServiceFacilityId"])).ToList();
        }

        public static DataRow GetById(this IServiceFacilities obj, int nId, bool bIncludeDisabled = true, bool bOnlyInventory = false)
        {
			// This overload is reached only when at least one flag is passed. With the defaults it
			// matches any facility with that id, disabled or not.
			return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["ServiceFacilityId"]) == nId && (bIncludeDisabled || !Convert.ToBoolean(row["Disabled"])) && (!bOnlyInventory || Convert.ToBoolean(row["Inventory"]))).FirstOrDefault();
        }

        public static DataRow GetByName(this IServiceFacilities obj, string strName, bool bIncludeDisabled = true, bool bOnlyInventory = false)
        {
			// string == is ordinal and case-sensitive. When names repeat, the first matching row
			// in cache order wins.
			return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["Name"]) == strName && (bIncludeDisabled || !Convert.ToBoolean(row["Disabled"])) && (!bOnlyInventory || Convert.ToBoolean(row["Inventory"]))).FirstOrDefault();
		}

        public static int GetIdByName(this IServiceFacilities obj, string strName, bool bIncludeDisabled = true, bool bOnlyInventory = false)
        {
			DataRow serviceFacility = GetByName(obj, strName, bIncludeDisabled, bOnlyInventory);

			// 0 signals that no facility matched under the given flags.
			return serviceFacility != null ? Convert.ToInt32(serviceFacility["ServiceFacilityId"]) : 0;
        }

		public static string GetDefaultPhoneByGlobalSettingsId(this IServiceFacilities obj)
		{
			// Joins each facility to global settings rows whose DefaultFacilityId points at it and
			// keeps the one from settings row 1. Returns "" when that settings row or its facility
			// is missing.
			DataRow defaultServiceFacility = (from row in DataAccessCacheObject.GetCacheDataRows(obj)
											  join rowGlobalSettings in DataAccessCacheObject.GetCacheDataRows(obj.Client.GlobalSettings) on Convert.ToInt32(row["ServiceFacilityId"]) equals Convert.ToInt32(rowGlobalSettings["DefaultFacilityId"])
											  select new
											  {
												  row,
												  rowGlobalSettings
											  }).Where(a => Convert.ToInt32(a.rowGlobalSettings["GlobalSettingsId"]) == 1).Select(a => a.row).FirstOrDefault();

			return defaultServiceFacility != null ? Convert.ToString(defaultServiceFacility["phone"]) : "";
		}

		public static string GetTextNowAutoResponseMessageByGlobalSettingsId(this IServiceFacilities obj)
		{
			// Reads the message from the settings row, but only when its DefaultFacilityId matches
			// a cached facility. Otherwise FirstOrDefault yields null, not "".
			return (from row in DataAccessCacheObject.GetCacheDataRows(obj)
					join rowGlobalSettings in DataAccessCacheObject.GetCacheDataRows(obj.Client.GlobalSettings) on Convert.ToInt32(row["ServiceFacilityId"]) equals Convert.ToInt32(rowGlobalSettings["DefaultFacilityId"])
					select new
					{
						row,
						rowGlobalSettings
					}).Where(a => Convert.ToInt32(a.rowGlobalSettings["GlobalSettingsId"]) == 1).Select(a => Convert.ToString(a.rowGlobalSettings["TextNowAutoResponseMessage"])).FirstOrDefault();
		}

		public static int GetDefaultId(this IServiceFacilities obj)
		{
			// Picks the first enabled inventory facility in cache order, with no sorting, and
			// returns 0 when there is none.
			return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToBoolean(row["Inventory"]) && !Convert.ToBoolean(row["Disabled"])).Select(row => Convert.ToInt32(row["ServiceFacilityId"])).FirstOrDefault();
		}

		public static bool IsUniqueByName(this IServiceFacilities obj, string strServiceFacilityName, int nServiceFacilityId)
		{
			// Returns true when no other row has this exact name. Excluding nServiceFacilityId
			// lets a record keep its own name; for example, with rows {1, "Main"}, ("Main", 1)
			// gives true and ("Main", 0) gives false.
			return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["Name"]) == strServiceFacilityName && Convert.ToInt32(row["ServiceFacilityId"]) != nServiceFacilityId).FirstOrDefault() == null;
		}

		public static bool IsUniqueByLocationCode(this IServiceFacilities obj, string strServiceFacilityLocationCode, int nServiceFacilityId)
		{
			// Applies the same rule to LocationCode, also compared ordinally and case-sensitively.
			return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["LocationCode"]) == strServiceFacilityLocationCode && Convert.ToInt32(row["ServiceFacilityId"]) != nServiceFacilityId).FirstOrDefault() == null;
		}
	}
}
