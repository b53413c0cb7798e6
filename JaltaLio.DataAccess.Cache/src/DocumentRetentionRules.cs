/*
 * Builds display data for document retention rules from the rows that DataAccessCacheObject caches
 * for the given IDocumentRetentionRules instance, as extension methods. The list view projection
 * turns the numeric date type and time type codes into readable labels through the two private
 * helpers. The combo box projection keeps only rules that are not disabled and yields Id and
 * Description pairs. GetById looks up one rule by key in the cached table.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class DocumentRetentionRules
    {
        public static System.Data.DataSet GetForListView(this IDocumentRetentionRules obj)
        {
            // Every cached rule is listed here, disabled ones included, sorted by rule name;
            // RuleTimeSpan joins the unit count to its label, so 3 units of the Week type give "3
            // week(s)".
            return DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(
                   row => { return row["RuleName"]; }).Select(
                   row => { return new
                       {
                            documentretentionruleid = Convert.ToInt32(row["documentretentionruleid"]),
                            RuleName = Convert.ToString(row["rulename"]),
                            RuleDescription = Convert.ToString(row["ruledescription"]),
                            RuleDateType = getRetentionRuleDateType(Convert.ToInt32(row["rulestartdatetype"])),
                            RuleTimeSpan = string.Format("{0} {1}", Convert.ToString(row["ruletimeunits"]), getRetentionRuleTimeType(Convert.ToInt32(row["ruletimetype"])))
                       };
                   }).ToDataSet();
        }

        public static System.Data.DataSet GetForComboBox(this IDocumentRetentionRules obj)
        {
            // Rows keep their cached order here, since no sort is applied.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(
                   row => { return (!Convert.ToBoolean(row["Disabled"])); }).Select(
                   row => { return new
                       {
                           Id = Convert.ToInt32(row["documentretentionruleid"]),
                           Description = Convert.ToString(row["rulename"])
                       };
                   }).ToDataSet();
        }

        public static System.Data.DataRow GetById(this IDocumentRetentionRules obj, int nId)
        {
            System.Data.DataTable dt = DataAccessCacheObject.GetCacheDataTable(obj);

            // Find searches the table's primary key and returns null when no row matches the id; a
            // missing or empty table also gives null.
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows.Find(nId);
            }

            return null;
        }

        private static string getRetentionRuleDateType(int nDateType)
        {
            switch (nDateType)
            {
                case (int)JaltaLio.Definitions.DocumentRetentionRuleDateTypes.DocumentCreateDate:
                    return "Document Create Date";
                case (int)JaltaLio.Definitions.DocumentRetentionRuleDateTypes.DocumentDate:
                    return "Document Date";
            }

            // A code that matches neither case gives an empty label rather than an error.
            return "";
        }

        private static string getRetentionRuleTimeType(int nTimeType)
        {
            switch (nTimeType)
            {
                case (int)JaltaLio.Definitions.DocumentRetentionRuleTimeTypes.Day:
                    return "day(s)";
                 case (int)JaltaLio.Definitions.DocumentRetentionRuleTimeTypes.Week:
                    return "week(s)";
                case (int)JaltaLio.Definitions.DocumentRetentionRuleTimeTypes.Month:
                    return "month(s)";
                case (int)JaltaLio.Definitions.DocumentRetentionRuleTimeTypes.Year:
                    return "year(s)";
            }

            // For an unknown time type, RuleTimeSpan ends with only the unit count and a trailing
            // space, for example "3 ".
            return "";
        }
    }
}
