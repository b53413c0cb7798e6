/*
 * Extension methods on IApptResources that only read cached appointment-resource rows, obtained
 * from GetCacheDataRows or GetCacheDataTable, and reshape them for list views, combo boxes and id
 * or name lookups. Most queries drop disabled rows, sort by OrderNum then ResourceName, and
 * project each row into an anonymous object that ToDataSet or ToDataTable turns back into tabular
 * data. Id lookups go through the cached table's primary key, while name lookups scan the rows.
 * Some methods also read other caches through obj.Client: user resource groups, event types and
 * the event-type-to-resource links.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Active Record Pattern to handle ApptResources Cache DataAccess
    /// </summary>
    public static class ApptResources
    {
        /// <summary>
        /// When bShowDisabled is true, the filter passes every row; otherwise disabled rows are
        /// dropped. OrderNum is sorted by its raw cached value and only turned into a string in the
        /// output.
        /// </summary>
        public static DataSet GetForListView(this IApptResources obj, bool bShowDisabled = false)
        {
            return obj.GetCacheDataRows().Where(row => bShowDisabled || !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["OrderNum"]).ThenBy(row => row["ResourceName"]).Select(row => new { ApptResourceId = Convert.ToInt32(row["ApptResourceId"]), ResourceName = Convert.ToString(row["ResourceName"]), OrderNum = Convert.ToString(row["OrderNum"]), Disabled = Convert.ToBoolean(row["Disabled"]), ResourceColor = Convert.ToString(row["resourcecolor"]), SyncToMyApptNow = Convert.ToBoolean(row["SyncToMyApptNow"]) }).ToDataSet();
        }

        public static List<DataSet> GetForListViewByType(this IApptResources obj, bool bShowDisabled = false)
        {
            List<DataSet> listDataSet = new List<DataSet>();
            // The query is deferred, so each of the three Where calls below enumerates and
            // converts the cache again when ToDataSet runs.
            var lstApptResources = obj.GetCacheDataRows().Where(row => bShowDisabled || !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["OrderNum"]).ThenBy(row => row["ResourceName"]).Select(row => new { ApptResourceId = Convert.ToInt32(row["ApptResourceId"]), ResourceName = Convert.ToString(row["ResourceName"]), OrderNum = Convert.ToString(row["OrderNum"]), Disabled = Convert.ToBoolean(row["Disabled"]), ResourceColor = Convert.ToString(row["resourcecolor"]), SyncToMyApptNow = Convert.ToBoolean(row["SyncToMyApptNow"]), ResourceType = Convert.ToInt32(row["resourcetype"]) }).AsEnumerable();
            // The three sets are always returned in this order, for resource types 0, 1 and 2. A
            // row with any other resourcetype value appears in none of them.
            var ApptResources = lstApptResources.Where(row => row.ResourceType == 0);
            var Calendars = lstApptResources.Where(row => row.ResourceType == 1);
            var Equipments = lstApptResources.Where(row => row.ResourceType == 2);
            listDataSet.Add(ApptResources.ToDataSet());
            listDataSet.Add(Calendars.ToDataSet());
            listDataSet.Add(Equipments.ToDataSet());
            return listDataSet;
        }

        public static DataTable GetAll(this IApptResources obj)
        {
            // Unlike the list-view methods, this keeps every cached column, but only for enabled
            // rows.
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["OrderNum"]).ThenBy(row => row["ResourceName"]).ToDataTable();
        }

        public static DataSet GetForComboBox(this IApptResources obj)
        {
            // The Value/Text shape is the one that GetResourcesAndGroupsForComboBox merges with
            // the user's resource groups.
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["OrderNum"]).ThenBy(row => row["ResourceName"]).Select(row => new { Value = Convert.ToInt32(row["apptresourceid"]), Text = Convert.ToString(row["resourcename"]) }).ToDataSet();
        }

        public static string GetNameByIdCache(this IApptResources obj, int id)
        {
            // GetById returns null when the cache is empty or has no row with that key. That case
            // gives an empty string here, and a disabled row still returns its name.
            DataRow row = obj.GetById(id);
            if (row != null)
                return Convert.ToString(row["resourcename"]);
            return "";
        }

        public static int GetIdByName(this IApptResources obj, string strName)
        {
            // This returns 0 when no enabled resource has exactly this name, because GetByName
            // skips disabled rows.
            DataRow row = obj.GetByName(strName);
            if (row != null)
                return Convert.ToInt32(row["apptresourceid"]);
            return 0;
        }

        public static DataSet GetByIds(this IApptResources obj, ArrayList lstResourceIds)
        {
            // A null or empty list means no id filter, so every enabled resource is returned.
            // ArrayList.Contains compares boxed values, so the list must hold ints. A string such
            // as "5" never matches id 5.
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"]) && ((lstResourceIds != null && lstResourceIds.Count > 0) ? lstResourceIds.Contains(Convert.ToInt32(row["apptresourceid"])) : true)).OrderBy(row => row["OrderNum"]).ThenBy(row => row["ResourceName"]).Select(row => new { Value = Convert.ToString(row["apptresourceid"]), Text = Convert.ToString(row["resourcename"]), Background = Convert.ToString(row["apptbackground"]) }).ToDataSet();
        }

        public static DataSet GetByIds(this IApptResources obj, List<int> nIdsToInclude, List<int> nIdsToExclude)
        {
            // A null include list allows every id, but an empty one matches nothing. A null
            // exclude list removes nothing. For example, include null and exclude [3] give all
            // enabled resources except 3.
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"]) && (nIdsToInclude == null || nIdsToInclude.Contains(Convert.ToInt32(row["apptresourceid"]))) && (nIdsToExclude == null || !nIdsToExclude.Contains(Convert.ToInt32(row["apptresourceid"])))).OrderBy(row => row["OrderNum"]).ThenBy(row => row["ResourceName"]).Select(row => new { Value = Convert.ToString(row["apptresourceid"]), Text = Convert.ToString(row["resourcename"]), BackGroundColor = Convert.ToString(row["resourcecolor"]), FcBackGroundColor = Convert.ToString(row["ApptBackground"]) }).ToDataSet();
        }

        public static DataSet GetPatientApptResourcesForListView(this IApptResources obj, int nApptResourceId, bool bAssigned, List<int> nIdsApptResourcesId)
        {
            // The id list must not be null. With a list of [2,5] and nApptResourceId 5, bAssigned
            // true yields only 2, and false yields every enabled resource except 2, so the given
            // resource always lands on the unassigned side.
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"]) && (bAssigned ? (nIdsApptResourcesId.Contains(Convert.ToInt32(row["ApptResourceId"])) && !(Convert.ToInt32(row["ApptResourceId"]) == nApptResourceId)) : (!nIdsApptResourcesId.Contains(Convert.ToInt32(row["ApptResourceId"])) || Convert.ToInt32(row["ApptResourceId"]) == nApptResourceId))).OrderBy(row => row["OrderNum"]).ThenBy(row => row["ResourceName"]).Select(row => new { ApptResourceId = Convert.ToInt32(row["ApptResourceId"]), ResourceName = Convert.ToString(row["ResourceName"]), ResourceColor = Convert.ToString(row["ResourceColor"]) }).ToDataSet();
        }

        public static DataRow GetByName(this IApptResources obj, string strName)
        {
            // The name comparison is exact and case-sensitive. The first enabled match in cache
            // order is returned, with no sorting.
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["ResourceName"]) == strName && !Convert.ToBoolean(row["Disabled"])).FirstOrDefault();
        }

        public static DataSet GetDataSetById(this IApptResources obj, int nApptResourceId)
        {
            // An id of 0 or less returns every enabled resource. A positive id returns that
            // resource, or an empty set if it is disabled or absent.
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"]) && ((nApptResourceId > 0) ? Convert.ToInt32(row["ApptResourceId"]) == nApptResourceId : true)).OrderBy(row => row["OrderNum"]).ThenBy(row => row["ResourceName"]).Select(row => new { Description = Convert.ToString(row["ResourceName"]), ApptResourceId = Convert.ToInt32(row["ApptResourceId"]) }).ToDataSet();
        }

        public static DataRow GetById(this IApptResources obj, int id)
        {
            DataTable dtApptResources = obj.GetCacheDataTable();
            if (dtApptResources != null && dtApptResources.Rows.Count > 0)
            {
                // Rows.Find needs the cached table to have a primary key, and it returns disabled
                // rows as well.
                return dtApptResources.Rows.Find(id);
            }
            return null;
        }

        public static List<int> GetAllIdsCache(this IApptResources obj)
        {
            // The ids come back in cache order, and disabled resources are included.
            return obj.GetCacheDataRows().Select(row => Convert.ToInt32(row["apptresourceid"])).ToList();
        }

        public static bool IsUniqueByName(this IApptResources obj, string strApptResourceName, int nApptResourceId)
        {
            // The comparison ignores case through ToLower and also counts disabled rows. A row
            // carrying nApptResourceId itself is skipped, so renaming resource 7 to its current
            // name still counts as unique.
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["ResourceName"]).ToLower() == strApptResourceName.ToLower() && !(Convert.ToInt32(row["ApptResourceId"]) == nApptResourceId)).FirstOrDefault() == null;
        }

        public static DataSet GetResourcesAndGroupsForComboBox(this IApptResources obj, int nUserId)
        {
            DataSet dsResources = obj.GetForComboBox();
            // The groups come first, and the resource Value/Text rows are merged in. If no group
            // data comes back, only the resources are returned.
            DataSet dsUserApptResourceGroups = obj.Client.UserApptResourceGroups.GetForComboBoxByUserId(nUserId);
            if (dsUserApptResourceGroups != null && dsUserApptResourceGroups.Tables.Count > 0)
            {
                dsUserApptResourceGroups.Merge(dsResources);
                return dsUserApptResourceGroups;
            }
            return dsResources;
        }

        public static List<int> GetIdsNotInServiceFacility(this IApptResources obj, int nServiceFacilityId)
        {
            // A ServiceFacilityId of 0 or less means the resource is tied to no facility, so it is
            // never returned. For facility 4, rows with 0 or 4 are left out and a row with 7 is
            // returned, even when it is disabled.
            return obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["ServiceFacilityId"]) > 0 && !(Convert.ToInt32(row["ServiceFacilityId"]) == nServiceFacilityId)).Select(row => Convert.ToInt32(row["apptresourceid"])).ToList();
        }

        public static List<DataSet> GetApptTypesAvailableAssignedById(this IApptResources obj, int id)
        {
            List<DataSet> listDataSet = new List<DataSet>();
            // These are the ids of the event types linked to this resource. They split the enabled
            // event types below into two groups: available, which are not linked, and assigned,
            // which are linked. Disabled types appear in neither group.
            List<int> listEventTypeResources = obj.Client.EventTypeResources.GetCacheDataRows().Where(rowEventTypeResources => Convert.ToInt32(rowEventTypeResources["ApptResourceId"]) == id).Select(rowEventTypeResources => Convert.ToInt32(rowEventTypeResources["EventTypeId"])).ToList();
            var ApptTypesAvailable = obj.Client.EventType.GetCacheDataRows().Where(rowEventTypes => !Convert.ToBoolean(rowEventTypes["Disabled"]) && !listEventTypeResources.Contains(Convert.ToInt32(rowEventTypes["EventTypeId"]))).OrderBy(rowEventTypes => rowEventTypes["code"]).ThenBy(rowEventTypes => rowEventTypes["name"]).Select(rowEventTypes => new { Value = Convert.ToInt32(rowEventTypes["EventTypeId"]), Text = string.Format("{0} - {1}", Convert.ToString(rowEventTypes["code"]), Convert.ToString(rowEventTypes["name"])) });
            var ApptTypesAssigned = obj.Client.EventType.GetCacheDataRows().Where(rowEventTypes => !Convert.ToBoolean(rowEventTypes["Disabled"]) && listEventTypeResources.Contains(Convert.ToInt32(rowEventTypes["EventTypeId"]))).OrderBy(rowEventTypes => rowEventTypes["code"]).ThenBy(rowEventTypes => rowEventTypes["name"]).Select(rowEventTypes => new { Value = Convert.ToInt32(rowEventTypes["EventTypeId"]), Text = string.Format("{0} - {1}", Convert.ToString(rowEventTypes["code"]), Convert.ToString(rowEventTypes["name"])) });
            // The list order is fixed: index 0 holds the available types and index 1 the assigned
            // types. Each is sorted by code then name, with Text formatted as "code - name".
            listDataSet.Add(ApptTypesAvailable.ToDataSet());
            listDataSet.Add(ApptTypesAssigned.ToDataSet());
            return listDataSet;
        }
    }
}
