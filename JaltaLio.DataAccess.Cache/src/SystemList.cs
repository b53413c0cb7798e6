/*
 * Resolves system list entries, grouped either by a SystemListGroup enum value or by the group's
 * text label. For the enum, the value is compared as an integer against SystemListGroupId. Lookups
 * by group and label return the first matching cached row, and the Id variant turns that into its
 * Systemlistid, or 0 when nothing matches. The communication-type helpers pass a fixed group and
 * label to that lookup, and GetForComboBox uses one of them to decide which entry to leave out.
 * The data-set methods project matches into Id/Label or Description/Id rows for ToDataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class SystemList
    {
        /// <summary>
        /// Returns 0 when no entry has this group and label.
        /// </summary>
        public static Int32 GetIdBySystemListGroupIdAndSystemListLabel(this ISystemList obj, SystemListGroup nSystemListGroup, String strSystemListLabel)
        {
            DataRow row = obj.GetBySystemListGroupIdAndSystemListLabel(nSystemListGroup, strSystemListLabel);
            if (row != null)
            {
                return Convert.ToInt32(row["Systemlistid"]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Both conditions must hold, and the label comparison is exact and case-sensitive. The
        /// first matching row in cache order is returned, or null.
        /// </summary>
        public static DataRow GetBySystemListGroupIdAndSystemListLabel(this ISystemList obj, SystemListGroup nSystemListGroup, String strSystemListLabel)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => (Convert.ToInt32(row["SystemListGroupId"]) == (Int32)nSystemListGroup && Convert.ToString(row["SystemListLabel"]) == strSystemListLabel))
                .FirstOrDefault();
        }

        /// <summary>
        /// Filters on the group's text label instead of its id, keeps disabled entries, and leaves
        /// rows in cache order rather than sorting them.
        /// </summary>
        public static DataSet GetBySystemListGroupLabel(this ISystemList obj, String strSystemListGroupLabel)
        {
            return DataAccessCacheObject
                 .GetCacheDataRows(obj)
                 .Where(row => Convert.ToString(row["systemlistgrouplabel"]) == strSystemListGroupLabel)
                 .Select(row => new
                 {
                     Id = Convert.ToInt32(row["SystemListId"]),
                     Label = Convert.ToString(row["SystemListLabel"])
                 })
                 .ToDataSet();
        }

        /// <summary>
        /// With bIncludeNone false, the id of the CommunicationType "None" entry is looked up first
        /// and excluded, whichever group is requested. For example, if that id is 12, a
        /// CommunicationType combo lists every other type in SystemListOrderNum order. With the
        /// default of true, the id stays 0 and the bIncludeNone short-circuit skips the comparison.
        /// </summary>
        public static DataSet GetForComboBox(this ISystemList obj, SystemListGroup nSystemListGroup, Boolean bIncludeNone = true)
        {
            Int32 nSystemListIdExclude = 0;
            if (bIncludeNone == false)
            {
                nSystemListIdExclude = obj.GetCommunicationTypeIdNone();
            }

            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => (Convert.ToInt32(row["SystemListGroupId"]) == (Int32)nSystemListGroup && (bIncludeNone || Convert.ToInt32(row["SystemListId"]) != nSystemListIdExclude)))
                .OrderBy(row => row["SystemListOrderNum"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["SystemListId"]),
                    Label = Convert.ToString(row["SystemListLabel"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Unlike GetBySystemListGroupLabel, the columns come out as Description then Id. Entries
        /// are not filtered on Disabled.
        /// </summary>
        public static DataSet GetChargeTypes(this ISystemList obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => Convert.ToString(row["systemlistgrouplabel"]) == "Charge Item Type")
                .Select(row => new
                {
                    Description = Convert.ToString(row["systemlistlabel"]),
                    Id = Convert.ToInt32(row["systemlistid"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Each of these communication-type helpers returns 0 when its label is absent from the
        /// CommunicationType group.
        /// </summary>
        public static Int32 GetCommunicationTypeIdNone(this ISystemList obj)
        {
            return obj.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "None");
        }

        public static Int32 GetCommunicationTypeIdInformation(this ISystemList obj)
        {
            return obj.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "Information");
        }

        public static Int32 GetCommunicationTypeIdAlert(this ISystemList obj)
        {
            return obj.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "Alert");
        }

        public static Int32 GetCommunicationTypeIdSevereAlert(this ISystemList obj)
        {
            return obj.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "Severe Alert");
        }

        public static Int32 GetCommunicationTypeIdQuestion(this ISystemList obj)
        {
            return obj.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "Question");
        }

        /// <summary>
        /// A DBNull Disabled counts as enabled. Testing for DBNull.Value first keeps
        /// Convert.ToBoolean from throwing, and the &amp;&amp; skips that test for rows outside the
        /// Product Type group.
        /// </summary>
        public static List<Int32> GetProductTypeIds(this ISystemList obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => (
                    Convert.ToString(row["Systemlistgrouplabel"]) == "Product Type"
                    &&
                    (row["Disabled"] == DBNull.Value || Convert.ToBoolean(row["Disabled"]) == false)
                ))
                .Select(row => Convert.ToInt32(row["Systemlistid"]))
                .ToList();
        }
    }
}
