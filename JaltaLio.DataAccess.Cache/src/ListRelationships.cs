/*
 * Extension methods over the cached relationship rows that build combo-box data sets for five
 * screens and look up single rows by id. Each combo-box method applies the same
 * disabled-or-selected filter, then one screen-specific boolean column, sorts by Description and
 * turns RelationshipId and Description into IdNameItem values returned as a DataSet. The id
 * lookups all go through GetById, which reads the cached DataTable directly instead of the row
 * sequence.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    static public class ListRelationships
    {
        /// <summary>
        /// Keeps enabled rows, plus the row whose id equals nSelectedId even when it is disabled,
        /// so a value already saved still shows in the list. Example: with nSelectedId 7 and row 7
        /// disabled but flagged ShowFamilyHistory, row 7 is listed; with the default 0 only enabled
        /// rows remain, unless a row has id 0.
        /// </summary>
        static public DataSet GetFamilyHistoryForComboBox(this IListRelationships obj, int nSelectedId = 0)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToBoolean(row["Disabled"]) == false || Convert.ToInt32(row["RelationshipId"]) == nSelectedId)
                .Where(row => Convert.ToBoolean(row["ShowFamilyHistory"]))
                .OrderBy(row => row["Description"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["RelationshipId"]), Convert.ToString(row["Description"])))
                .ToDataSet();
        }

        /// <summary>
        /// Same filter, sort and projection as the family-history list, gated by
        /// ShowEmergencyContact instead.
        /// </summary>
        static public DataSet GetEmergencyContactForComboBox(this IListRelationships obj, int nSelectedId = 0)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToBoolean(row["Disabled"]) == false || Convert.ToInt32(row["RelationshipId"]) == nSelectedId)
                .Where(row => Convert.ToBoolean(row["ShowEmergencyContact"]))
                .OrderBy(row => row["Description"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["RelationshipId"]), Convert.ToString(row["Description"])))
                .ToDataSet();
        }

        /// <summary>
        /// Same pattern, gated by ShowFamilyMembers.
        /// </summary>
        static public DataSet GetFamilyMembersForComboBox(this IListRelationships obj, int nSelectedId = 0)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToBoolean(row["Disabled"]) == false || Convert.ToInt32(row["RelationshipId"]) == nSelectedId)
                .Where(row => Convert.ToBoolean(row["ShowFamilyMembers"]))
                .OrderBy(row => row["Description"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["RelationshipId"]), Convert.ToString(row["Description"])))
                .ToDataSet();
        }

        /// <summary>
        /// Same pattern, gated by ShowPatientInsured.
        /// </summary>
        static public DataSet GetPatientInsuredForComboBox(this IListRelationships obj, int nSelectedId = 0)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToBoolean(row["Disabled"]) == false || Convert.ToInt32(row["RelationshipId"]) == nSelectedId)
                .Where(row => Convert.ToBoolean(row["ShowPatientInsured"]))
                .OrderBy(row => row["Description"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["RelationshipId"]), Convert.ToString(row["Description"])))
                .ToDataSet();
        }

        /// <summary>
        /// Same pattern, gated by ShowResponsibleParty.
        /// </summary>
        static public DataSet GetResponsiblePartyForComboBox(this IListRelationships obj, int nSelectedId = 0)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToBoolean(row["Disabled"]) == false || Convert.ToInt32(row["RelationshipId"]) == nSelectedId)
                .Where(row => Convert.ToBoolean(row["ShowResponsibleParty"]))
                .OrderBy(row => row["Description"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["RelationshipId"]), Convert.ToString(row["Description"])))
                .ToDataSet();
        }

        /// <summary>
        /// Rows.Find searches by the cached table's primary key; a null or empty table returns null
        /// without calling Find.
        /// </summary>
        static public DataRow GetById(this IListRelationships obj, int id)
        {
            DataTable dt = obj.GetCacheDataTable();
            return (dt != null && dt.Rows.Count > 0) ? dt.Rows.Find(id) : null;
        }

        /// <summary>
        /// Reads PatientInsuredRelationshipCode, or returns an empty string when the id has no row.
        /// </summary>
        static public string GetCodeByIdCache(this IListRelationships obj, int id)
        {
            DataRow dr = obj.GetById(id);
            return (dr != null) ? Convert.ToString(dr["PatientInsuredRelationshipCode"]) : "";
        }

        static public string GetDescriptionByIdCache(this IListRelationships obj, int id)
        {
            DataRow dr = obj.GetById(id);
            return (dr != null) ? Convert.ToString(dr["Description"]) : "";
        }
    }
}
