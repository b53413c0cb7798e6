/*
 * Extension methods over cached taxonomy rows, which carry Type, Classification and Specialization
 * columns, feeding cascading pickers and lookups. GetForComboBox lists types,
 * GetClassificationsForComboBox lists classifications narrowed by type, and
 * GetSpecializationsForComboBox lists specializations narrowed by type and classification;
 * GetForListView returns rows matching all three. An empty Specialization is displayed as "No
 * Specialization" by GetForListView, GetSpecializationsForComboBox and GetDescriptionById. Id
 * lookups go through GetByIdCache, which searches the cached table by primary key.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    static public class ListTaxonomies
    {
        /// <summary>
        /// Requires an exact match on all three columns, so the sort only orders rows sharing them.
        /// Passing an empty strSpecialization selects rows whose Specialization is empty, and their
        /// display text then becomes "No Specialization".
        /// </summary>
        static public DataSet GetForListView(this IListTaxonomies obj, string strType, string strClassification, string strSpecialization)
        {
            return obj.GetCacheDataRows()
                .Where(row => Convert.ToString(row["Type"]) == strType && Convert.ToString(row["Classification"]) == strClassification && Convert.ToString(row["Specialization"]) == strSpecialization)
                .OrderBy(row => row["Type"])
                .ThenBy(row => row["Classification"])
                .ThenBy(row => row["Specialization"])
                .Select(row => new ColoredReasonItem<int, string, string, string, string>(Convert.ToInt32(row["TaxonomyId"]), Convert.ToString(row["Code"]), Convert.ToString(row["Type"]),
                    Convert.ToString(row["Classification"]), (Convert.ToString(row["Specialization"]) != "") ? Convert.ToString(row["Specialization"]) : "No Specialization"))
                .ToDataSet();
        }

        /// <summary>
        /// Every item gets id 0, so items differ only by type name and Distinct can tell them apart
        /// only by that name.
        /// </summary>
        static public DataSet GetForComboBox(this IListTaxonomies obj)
        {
            return obj.GetCacheDataRows()
                .OrderBy(row => row["Type"])
                .Select(row => new IdNameItem<int, string>(0, Convert.ToString(row["Type"])))
                .Distinct()
                .ToDataSet();
        }

        /// <summary>
        /// A null, empty or whitespace strType keeps every row; otherwise only rows of that exact
        /// type contribute classifications.
        /// </summary>
        static public DataSet GetClassificationsForComboBox(this IListTaxonomies obj, string strType = null)
        {
            return obj.GetCacheDataRows()
                .Where(row => string.IsNullOrWhiteSpace(strType) || Convert.ToString(row["Type"]) == strType)
                .OrderBy(row => row["Classification"])
                .Select(row => new IdNameItem<int, string>(0, Convert.ToString(row["Classification"])))
                .Distinct()
                .ToDataSet();
        }

        /// <summary>
        /// A blank strType keeps every row whatever strClassification is; otherwise the type must
        /// match, and a blank strClassification then keeps every classification under it. Example:
        /// type given, classification blank lists all specializations of that type.
        /// </summary>
        static public DataSet GetSpecializationsForComboBox(this IListTaxonomies obj, string strType, string strClassification)
        {
            return obj.GetCacheDataRows()
                .Where(row => (string.IsNullOrWhiteSpace(strType) && string.IsNullOrWhiteSpace(strType)) || (Convert.ToString(row["Type"]) == strType && ((string.IsNullOrWhiteSpace(strClassification) && string.IsNullOrWhiteSpace(strClassification)) || Convert.ToString(row["Classification"]) == strClassification)))
                .OrderBy(row => row["Specialization"])
                .Select(row => new IdNameItem<int, string>(0, (Convert.ToString(row["Specialization"]) != "") ? Convert.ToString(row["Specialization"]) : "No Specialization"))
                .Distinct()
                .ToDataSet();
        }

        /// <summary>
        /// Null when the cached table is null or empty.
        /// </summary>
        static public DataRow GetByIdCache(this IListTaxonomies obj, int id)
        {
            DataTable dt = obj.GetCacheDataTable();
            return (dt != null && dt.Rows.Count > 0) ? dt.Rows.Find(id) : null;
        }

        /// <summary>
        /// Empty string for an unknown id.
        /// </summary>
        static public string GetCodeByIdCache(this IListTaxonomies obj, int id)
        {
            DataRow dr = obj.GetByIdCache(id);
            return (dr != null) ? Convert.ToString(dr["Code"]) : string.Empty;
        }

        /// <summary>
        /// Formats "Code - Classification - Specialization", substituting "No Specialization" for
        /// an empty value; an unknown id yields an empty string.
        /// </summary>
        static public string GetDescriptionById(this IListTaxonomies obj, int id)
        {
            DataRow dr = obj.GetByIdCache(id);
            if (dr != null)
            {
                string strSpecialization = Convert.ToString(dr["Specialization"]);
                if (strSpecialization == string.Empty) strSpecialization = "No Specialization";
                return string.Format("{0} - {1} - {2}", Convert.ToString(dr["Code"]), Convert.ToString(dr["Classification"]), strSpecialization);
            }
            return string.Empty;
        }
    }
}
