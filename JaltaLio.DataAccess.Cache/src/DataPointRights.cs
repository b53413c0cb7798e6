/*
 * Extension methods that filter rows from DataAccessCacheObject.GetCacheDataRows by ObjectType and
 * ObjectId. They either return one matching row or project the rights columns of matching rows
 * into a new DataSet through ToDataSet.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class DataPointRights
    {
        /// <summary>
        /// All three values must match; the first such row is returned, or null when none does.
        /// </summary>
        public static DataRow GetByObjectTypeAndObjectId(this IDataPointRights obj, int nObjectType, int nObjectId, int nDataPoint)
        {
            var row = DataAccessCacheObject.GetCacheDataRows(obj).Where(r => Convert.ToInt32(r["ObjectType"]) == nObjectType
                                                                        && Convert.ToInt32(r["ObjectId"]) == nObjectId
                                                                        && Convert.ToInt32(r["DataPoint"]) == nDataPoint).FirstOrDefault();

            return row;
        }

        public static DataSet GetByUser(this IDataPointRights obj, int nUserId)
        {
            // Role ids come from the UserRoles cache for this user.
            var listRoleId = UserRoles.GetRoleIdByUserId(obj.Client.UserRoles, nUserId);

            // ObjectType 0 rows match the user id and ObjectType 1 rows match any of the user's
            // role ids; && binds tighter than ||, so each pair is grouped. A user with two roles
            // can yield several rows for one DataPoint, and all of them are kept.
            var rows = DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["ObjectType"]) == 0 && Convert.ToInt32(row["objectid"]) == nUserId ||
                                                                                Convert.ToInt32(row["ObjectType"]) == 1 && listRoleId.Contains(Convert.ToInt32(row["objectid"])));

            // Convert.ToInt32 and Convert.ToBoolean throw on DBNull, so a null in any projected
            // column fails the whole call.
            var dataSet = rows.Select(row => new
            {
                DataPoint = Convert.ToInt32(row["datapoint"]),
                ShowInSummaryView = Convert.ToBoolean(row["showinsummaryview"]),
                ShowInDetailedView = Convert.ToBoolean(row["showindetailedview"]),
                ShowTabView = Convert.ToBoolean(row["showtabview"]),
                AddAbility = Convert.ToBoolean(row["addability"]),
                EditAbility = Convert.ToBoolean(row["editability"]),
                DeleteAbility = Convert.ToBoolean(row["deleteability"]),
                EncounterNotes = Convert.ToBoolean(row["encounternotes"]),
                AddToSystemAbility = Convert.ToBoolean(row["addtosystemability"]),
            }).ToDataSet();

            return dataSet;
        }

        public static DataSet GetForEmergency(this IDataPointRights obj)
        {
            var nEmergencyAccessRoleId = GlobalSettings.GetEmergencyAccessRoleIdById(obj.Client.GlobalSettings);

            // Only ObjectType 1 rows for the emergency access role id are taken; user-specific
            // rows are never included.
            var rows = DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["ObjectType"]) == 1 && Convert.ToInt32(row["objectid"]) == nEmergencyAccessRoleId);

            var dataSet = rows.Select(row => new
            {
                DataPoint = Convert.ToInt32(row["datapoint"]),
                ShowInSummaryView = Convert.ToBoolean(row["showinsummaryview"]),
                ShowInDetailedView = Convert.ToBoolean(row["showindetailedview"]),
                ShowTabView = Convert.ToBoolean(row["showtabview"]),
                AddAbility = Convert.ToBoolean(row["addability"]),
                EditAbility = Convert.ToBoolean(row["editability"]),
                DeleteAbility = Convert.ToBoolean(row["deleteability"]),
                EncounterNotes = Convert.ToBoolean(row["encounternotes"]),
                AddToSystemAbility = Convert.ToBoolean(row["addtosystemability"]),
            }).ToDataSet();

            return dataSet;
        }
    }
}
